/*
 * Shows the arcade mode's saved past battles as a scrollable window of at most ten entries, driven
 * by menu input rather than clicks. Each Update moves baseIndex by one entry, by one page, or to
 * either end. It raises OnMove when the index changed since the last frame, and raises OnCancel
 * with the pad that cancelled. GetEntries copies the current window out for callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasar.GUI;
using Quasar.GUI.Controls.GroupControls;
using Quasar.Meshes.Text;
using Quasar.GameUtils.Template;
using Quasar.Meshes;
using Microsoft.Xna.Framework;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Logic.Mode;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.Global;
using Quasar.Input;
using FiringRange2.Logic.Stage;

namespace FiringRange2.Template.Controls {
  internal class PastBattles : InteractiveControl{
    public const string Type = "PastBattles";

    public const int ResultsPerPage = 10;

    // PROPERTIES ----------------------------
    public override string ControlType { get { return Type; } }

    // CONSTRUCTOR ---------------------------
    public PastBattles(Layout layout)
      : base(layout) {
      // Keeps the PastBattles object, so ResultCount always reads the live Battles count.
      ArcadePersistentGameData data = GameManager.PersistentData as ArcadePersistentGameData;
      pastBattles = data.PastBattles;
    }

    #region Controls indexing
    private FiringRange2.Logic.Mode.Arcade.PastBattles pastBattles;
    /// <summary>
    /// lastBaseIndex starts equal to baseIndex, so no OnMove is raised before the first move.
    /// </summary>
    private int baseIndex = 0, lastBaseIndex;
    private List<FiringRange2.Logic.Mode.Arcade.PastBattles.PastBattleEntry> battles = new List<FiringRange2.Logic.Mode.Arcade.PastBattles.PastBattleEntry>(ResultsPerPage);

    public int ResultCount {
      get {
        return pastBattles.Battles.Count;
      }
    }

    /// <summary>
    /// The same list is cleared, refilled and returned on every call; with 25 battles and baseIndex
    /// 20 it holds entries 20 to 24.
    /// </summary>
    public List<FiringRange2.Logic.Mode.Arcade.PastBattles.PastBattleEntry> GetEntries() {
      battles.Clear();

      for(int i = baseIndex; i < ResultCount && i < baseIndex + ResultsPerPage; i++) {
        battles.Add(pastBattles.Battles[i]);
      }

      return battles;
    }

    public int BaseIndex { get { return baseIndex; } }

    public override void Update() {
      PlayerIndex player = PlayerIndex.One;

      if(InputManager.MenuDownRepeat()) {
        baseIndex = GameMath.Clamp(0, ResultCount - ResultsPerPage, baseIndex + 1);
      }
      if(InputManager.MenuUpRepeat()) {
        baseIndex = GameMath.Clamp(0, ResultCount - ResultsPerPage, baseIndex - 1);
      }
      if(InputManager.MenuPrevPageRepeat()) {
        baseIndex = GameMath.Clamp(0, ResultCount - ResultsPerPage, baseIndex - ResultsPerPage);
      }
      if(InputManager.MenuNextPageRepeat()) {
        baseIndex = GameMath.Clamp(0, ResultCount - ResultsPerPage, baseIndex + ResultsPerPage);
      }
      if(InputManager.MenuGoToLast()) {
        // Math.Max keeps the last page at 0 when there are ten or fewer battles; with 25 battles
        // it starts at 15.
        baseIndex = Math.Max(0, ResultCount - ResultsPerPage);
      }
      if(InputManager.MenuGoToFirst()) {
        baseIndex = 0;
      }

      if (baseIndex != lastBaseIndex) {
        lastBaseIndex = baseIndex;

        if(OnMove != null) {
          OnMove(this);
        }
      }

      // check for cancel
      if (InputManager.MenuCancel(ref player)) {
        if(OnCancel != null) {
          OnCancel(this, player);
        }
      }
    }
    #endregion

    // GUI EVENTS -----------------------------
    public override bool CheckClick(ClickType type, Vector2 position) {
      // Click input is ignored; only menu input moves this control.
      return false;
    }

    // EVENTS ---------------------------------
    public event Action<PastBattles, PlayerIndex> OnCancel;
    public event Action<PastBattles> OnMove;
  }
}
