/*
 * Displays the progress of a multiplayer quick-join search as translated text. QuickJoinStatus is
 * a layout control with no behaviour of its own. QuickJoinStatusItem renders for it and refreshes
 * its single text box from the arcade persistent data on every update.
 */
using System;
using Quasar.GUI;
using static Quasar.Global.Layout2D;
using FiringRange2.Logic.Mode.Arcade.Multiplayer;
using Quasar;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Elements.Cameras;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Logic.Mode;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.Meshes;

namespace FiringRange2.Template.Controls {
  internal class QuickJoinStatus : Control {
    public const string Type = "QuickJoin";

    // PROPERTIES --------------------------------
    public override string ControlType { get { return Type; } }

    // CONSTRUCTOR -------------------------------
    public QuickJoinStatus(Layout layout) : base(layout) {
    }
  }

  internal class QuickJoinStatusItem : RenderItem {
    private TextBoxMesh statusText;
    private QuickJoinStatus status;

    public QuickJoinStatusItem(QuickJoinStatus status) {
      this.status = status;

      // The text box is sized from the pseudo back buffer: 30% of its width plus one button's
      // width, and half its height less 10; text is right- and bottom-aligned.
      LayoutData layout = new LayoutData(new Vector2(0f, - Camera2D.PseudoBackBufferWidth * 0.025f), new Vector2(Camera2D.PseudoBackBufferWidth * 0.3f + GameTemplate.Instance.GetButtonSize(null).X, Camera2D.PseudoBackBufferHeight * 0.5f - 10));
      statusText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, layout, 1f, VerticalAlignment.Bottom), 64);
      statusText.Diffuse = GameTemplate.TitleColor;

      addMesh(statusText);
    }

    protected override void DoUpdate() {
      ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;

      // With no multiplayer session, or a state not listed, the previous text is left as it was.
      if(data.Multiplayer != null) {
        switch(data.Multiplayer.QuickJoinState) {
          case Multiplayer.QuickJoinStates.SearchingGames:
            statusText.Text = "SEARCHING".Translate();
            break;
          case Multiplayer.QuickJoinStates.TryingToJoin:
            // Adds one to QuickJoinAttempts, so a count of 0 is shown as 1.
            statusText.Text = string.Format("FOUND_{0}_JOINING_{1}".Translate(), data.Multiplayer.QuickJoinFoundGames, data.Multiplayer.QuickJoinAttempts + 1);
            break;
          case Multiplayer.QuickJoinStates.CreatingGame:
            statusText.Text = "CREATING_GAME".Translate();
            break;
        }
      }
      
      base.DoUpdate();
    }
  }
}
