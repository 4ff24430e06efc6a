/*
 * Shows a panel with the player's previous rank points, the last change and the new total, then
 * waits for a confirm press. The constructor builds the whole layout once and leaves it hidden.
 * Show fills the three value boxes from the arcade persistent data, plays the appear sound and
 * records the show time. DoUpdate reveals the confirm prompt only after 1000 timer units have
 * passed since Show, and then closes on a menu interaction. Closing hides the panel and raises
 * OnConfirm, so Show must be called again to bring it back.
 */
using System;
using System.Linq;
using System.Text;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Quasar;
using Quasar.Audios;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.Global;
using static Quasar.Global.Layout2D;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace FiringRange2.Items.Game.HUD
{
    internal class MultiplayerRankChangeItem : RenderItem
    {
        /// <summary>
        /// Raised from Close after the panel has hidden itself. The panel does nothing else on
        /// confirm, so any follow-up must hang off this event.
        /// </summary>
        public event Action OnConfirm;

        private Stage stage;

        private TextBoxMesh previousRank;
        private TextBoxMesh rankChange;
        private TextBoxMesh newRank;

        private TextBoxMesh buttonsText;
        private RenderItem buttons;

        private SimpleAudio appearSound;

        /// <summary>
        /// Captured from Timer.DefaultTimer.TotalTime in Show. DoUpdate measures the confirm delay
        /// from it, so the value only has meaning after Show has run.
        /// </summary>
        private long showTime;

        public MultiplayerRankChangeItem(Stage stage)
        {
            this.stage = stage;
        
            // The panel is half the pseudo back-buffer width and 0.65 of its height. Every other
            // layout is carved out of this one, so changing it rescales the whole panel.
            LayoutData backgroundLayout = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.5f, Camera2D.PseudoBackBufferHeight * 0.65f));
            HUDRectangle background = new HUDRectangle(backgroundLayout);
            addMesh(background);

            LayoutData safeLayout;
            Layout2D.InsideBorderLayout(backgroundLayout, 15, out safeLayout);

            LayoutData buttonsLayout;
            LayoutData messageLayout;
            // Splits the bordered area into a fixed 40-unit part for the confirm prompt and a
            // floating message area that takes the rest.
            Layout2D.VerticalFloatFixedLayout(safeLayout, 40, 0, out buttonsLayout, out messageLayout);

            LayoutData safeMessageLayout;
            Layout2D.InsideBorderLayout(messageLayout, 15, out safeMessageLayout);

            LayoutData headerLayout;
            // safeMessageLayout is both input and output here. The 80-unit header is cut off, and
            // the variable is reassigned to what remains, which data2 and the value columns use
            // below.
            Layout2D.VerticalFixedFloatLayout(safeMessageLayout, 80, 0, out headerLayout, out safeMessageLayout);

            LayoutData insideSafeLayout;
            Layout2D.InsideBorderLayout(safeMessageLayout, 15, out insideSafeLayout);
            Layout2D.InsideHorizontalBorderLayout(insideSafeLayout, 10, out insideSafeLayout);
            LayoutData rankLayout;
            LayoutData titleLayout;
            LayoutData changeLayout;
            LayoutData titleChangeLayout;
            LayoutData newRankLayout;
            LayoutData titleNewRankLayout;
            // The same grid arguments with index 0, 1 and 2 give three cells, used for previous
            // rank, change and new rank.
            Layout2D.GridLayout(insideSafeLayout, 1, 3, 5, 0, out rankLayout);
            Layout2D.GridLayout(insideSafeLayout, 1, 3, 5, 1, out changeLayout);
            Layout2D.GridLayout(insideSafeLayout, 1, 3, 5, 2, out newRankLayout);
            // Each cell is split into a 30-unit title part and a value part, and the cell variable
            // is overwritten with the value part.
            Layout2D.VerticalFixedFloatLayout(rankLayout, 30, 2, out titleLayout, out rankLayout);
            Layout2D.VerticalFixedFloatLayout(changeLayout, 30, 2, out titleChangeLayout, out changeLayout);
            Layout2D.VerticalFixedFloatLayout(newRankLayout, 30, 2, out titleNewRankLayout, out newRankLayout);

            HUDDetailRectangle data = new HUDDetailRectangle(messageLayout);
            addMesh(data);

            HUDDetailRectangle data2 = new HUDDetailRectangle(safeMessageLayout);
            addMesh(data2);

            TextBoxMesh titleRank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, headerLayout, 1, VerticalAlignment.Middle), 50, false);
            titleRank.Text = LanguageExtender.Translate("YOUR_RANK");
            titleRank.Diffuse = GameTemplate.TitleColor;
            addMesh(titleRank);

            TextBoxMesh titlePreviousRank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, titleLayout, 0.5f, VerticalAlignment.Middle), 50, false);
            titlePreviousRank.Text = LanguageExtender.Translate("PREVIOUS_RANK");
            titlePreviousRank.Diffuse = GameTemplate.TitleColor;
            addMesh(titlePreviousRank);
            // Value boxes are right-aligned at 0.75 scale and are filled through their
            // StringBuilder in Show. The static titles pass false instead and set Text only once.
            previousRank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, rankLayout, 0.75f, VerticalAlignment.Middle), 50, true);
            addMesh(previousRank);

            TextBoxMesh titleRankChange = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, titleChangeLayout, 0.5f, VerticalAlignment.Middle), 50, false);
            titleRankChange.Text = LanguageExtender.Translate("RANK_VARIATION");
            titleRankChange.Diffuse = GameTemplate.TitleColor;
            addMesh(titleRankChange);
            rankChange = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, changeLayout, 0.75f, VerticalAlignment.Middle), 50, true);
            addMesh(rankChange);

            TextBoxMesh titleNewRank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, titleNewRankLayout, 0.5f, VerticalAlignment.Middle), 50, false);
            titleNewRank.Text = LanguageExtender.Translate("NEW_RANK");
            titleNewRank.Diffuse = GameTemplate.TitleColor;
            addMesh(titleNewRank);
            newRank = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Right, newRankLayout, 0.75f, VerticalAlignment.Middle), 50, true);
            addMesh(newRank);

            buttonsText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Right, buttonsLayout, 1, VerticalAlignment.Middle), 50, true);
            // The prompt sits in its own child item, so its visibility can be toggled separately
            // from the panel.
            buttons = new RenderItem(buttonsText);
            buttons.Visible = false;
            addChild(buttons);

            // Starts hidden; only Show makes it visible.
            Visible = false;

            appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);
        }

        public void Show()
        {
            appearSound.Start();
            Visible = true;

            // The as-cast yields null for any other persistent data type, and the next line
            // dereferences it, so Show needs arcade persistent data to be active.
            var pgd = GameManager.PersistentData as ArcadePersistentGameData;

            // Previous points are rebuilt by undoing the last variation. For example, RankPoints
            // 1200 with a variation of -50 gives 1250.
            var pr = pgd.PastBattles.RankPoints - pgd.PastBattles.LastRankVariation;
            // Setting Length to 0 clears the reused builder before appending, so repeated Show
            // calls do not pile up text.
            previousRank.StringBuilder.Length = 0;
            previousRank.StringBuilder.AppendNumber(pr, AppendNumberOptions.Multiplayer);

            rankChange.StringBuilder.Length = 0;
            // ShowPlusSign makes gains read as +N; losses already carry their own minus sign.
            rankChange.StringBuilder.AppendNumber(pgd.PastBattles.LastRankVariation, AppendNumberOptions.ShowPlusSign);

            newRank.StringBuilder.Length = 0;
            newRank.StringBuilder.AppendNumber(pgd.PastBattles.RankPoints);

            buttonsText.StringBuilder.Length = 0;
            // The prompt is the confirm glyph, a space, then the translated OK. It is rebuilt on
            // each Show, so it reflects whatever GetInputGlyph returns at that moment.
            buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.Confirm));
            buttonsText.StringBuilder.Append(" ");
            buttonsText.StringBuilder.Append(LanguageExtender.Translate("OK"));

            showTime = Timer.DefaultTimer.TotalTime;
            // Hides the prompt again, so a reused panel repeats the delay before confirmation is
            // possible.
            buttons.Visible = false;
        }

        private void Close()
        {
            Visible = false;
            if (OnConfirm != null)
                OnConfirm();
        }

        protected override void DoUpdate()
        {
            // Input is ignored until more than 1000 timer units have passed since Show. From then
            // on, each update keeps the prompt visible and polls MenuInteract.
            if (Visible && Timer.DefaultTimer.TimeSince(showTime) > 1000)
            {
                buttons.Visible = true;
                if (InputManager.MenuInteract())
                    Close();
            }
            // The base update runs after the confirm check, including on the frame where Close has
            // just hidden the panel.
            base.DoUpdate();
        }

        public override void Dispose()
        {
            // Nulling the field after disposal makes a second Dispose call skip the sound.
            if (appearSound != null)
            {
                appearSound.Dispose();
                appearSound = null;
            }
            base.Dispose();
        }
    }
}
