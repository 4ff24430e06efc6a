/*
 * Draws the single-player heads-up display: four captioned counters for round, time, goal
 * percentage and score along the top of the screen, plus a blinking tutorial banner. The
 * constructor builds every text mesh once and subscribes to the stage's target-spawn and
 * round-prepared events. Those two handlers record when pistol and knife targets first appear and
 * retire that record once a new round is prepared. DoUpdate reads the stage and that recorded
 * state every frame to rewrite the counters in place through each mesh's StringBuilder and to
 * choose which tutorial line, if any, to show.
 */
using System;
using System.Linq;
using System.Text;
using FiringRange2.Logic.Stage;
using FiringRange2.Template;
using Microsoft.Xna.Framework;
using Quasar.Elements.Cameras;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace FiringRange2.Items.Game.HUD
{
    class SinglePlayerHUDItem : Quasar.RenderItem
    {
        private Stage stage;
        private TextMesh round, time, goal, score;
        private TextMesh tutorialText;
        private Quasar.RenderItem tutorialItem;
        private bool showTutorialMsg;
        /// <summary>
        /// Zero means no target of this type has spawned yet. The spawn handler sets it to the
        /// spawn time, and the round-prepared handler later sets it to -1. Because -1 is not zero,
        /// the spawn handler never records a second spawn, so each tutorial triggers at most once.
        /// </summary>
        private long pistolTutorialTime = 0;
        private long knifeTutorialTime = 0;
        /// <summary>
        /// This holds the round in which the tracked target first spawned, so its help text is only
        /// shown during that same round.
        /// </summary>
        private int knifeTutorialRound = 0;
        private int pistolTutorialRound = 0;

        public SinglePlayerHUDItem(Stage stage)
        {
            this.stage = stage;

            // Caption meshes sit at 0.45 of the pseudo back-buffer height minus 25, and the
            // matching value mesh for each one is placed 50 units lower. The horizontal positions
            // are fractions of the pseudo width, so the layout scales with that virtual size.
            var textMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Left), 16, false);
            textMesh.Text = LanguageExtender.Translate("ROUND_HUD");
            addMesh(textMesh);

            round = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Left), 16, true);
            addMesh(round);

            textMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.1f, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Center), 16, false);
            textMesh.Text = LanguageExtender.Translate("TIME_HUD");
            addMesh(textMesh);

            time = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.1f, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Center), 16, true);
            addMesh(time);

            textMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.1f, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Center), 16, false);
            textMesh.Text = LanguageExtender.Translate("GOAL_HUD");
            addMesh(textMesh);

            goal = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.1f, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Center), 16, true);
            addMesh(goal);

            textMesh = new TextMesh(ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Right), 16, false);
            textMesh.Text = LanguageExtender.Translate("SCORE_HUD");
            addMesh(textMesh);

            score = new TextMesh(ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Right), 34, true);
            addMesh(score);

            // Add Tutorial Messages
            tutorialText = new TextMesh(Quasar.Meshes.Text.BitmapFontManager.Fonts["Title"], new TextDrawProperties(Vector2.Zero, HorizontalAlignment.Center), 64, false);
            tutorialText.Text = LanguageExtender.Translate("SHOOT_BULLSEYES");
            tutorialText.Scale = 0.8f;
            tutorialText.Diffuse = GameMath.RGBToVector(113, 226, 143);
            tutorialItem = new Quasar.RenderItem(tutorialText);
            // The banner floats 150 units above the origin and starts hidden; DoUpdate alone
            // decides when it is shown.
            tutorialItem.Transform.Translation = new Vector3(0, 150, 0);
            tutorialItem.Visible = false;
            addChild(tutorialItem);

            stage.OnTargetSpawn += new Action<Stage, Target>(stage_OnTargetSpawn);
            stage.OnRoundPrepared += new Action<Stage>(stage_OnRoundPrepared);
        }

        /// <summary>
        /// Once a tutorial has been triggered, this marks it spent. A tutorial still at 0 is left
        /// alone, so the first spawn of that type in any later round can still trigger it.
        /// </summary>
        private void stage_OnRoundPrepared(Stage obj)
        {
            if (pistolTutorialTime != 0)
            {
                pistolTutorialTime = -1;
            }
            if (knifeTutorialTime != 0)
            {
                knifeTutorialTime = -1;
            }
        }

        /// <summary>
        /// Only the first spawn of each type is captured, because a nonzero time blocks any later
        /// recording.
        /// </summary>
        private void stage_OnTargetSpawn(Stage arg1, Target arg2)
        {
            if (arg2.TargetType == FiringRange2.Logic.Stage.TargetManager.TargetTypes.Pistol && pistolTutorialTime == 0)
            {
                pistolTutorialTime = stage.Timer.TotalTime;
                pistolTutorialRound = arg1.TargetManager.CurrentRound;
            }
            if (arg2.TargetType == FiringRange2.Logic.Stage.TargetManager.TargetTypes.Knife && knifeTutorialTime == 0)
            {
                knifeTutorialTime = stage.Timer.TotalTime;
                knifeTutorialRound = stage.TargetManager.CurrentRound;
            }
        }

        protected override void DoUpdate()
        {
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                // Integer percentage of the round target reached, capped at 100. For example, a
                // score of 45 against a target of 60 gives 4500 / 60 = 75, and a score of 70 gives
                // 116, which is clamped to 100.
                int gp = Math.Min(100, this.stage.TargetManager.RoundScore * 100 / this.stage.TargetManager.RoundTargetScore);
                goal.StringBuilder.Length = 0;
                goal.StringBuilder.AppendNumber(gp, 2, AppendNumberOptions.DecimalPlaces);
                goal.StringBuilder.Append('%');

                // CurrentRound counts from zero, so it is shown one higher.
                int rnd = this.stage.TargetManager.CurrentRound + 1;
                round.StringBuilder.Length = 0;
                round.StringBuilder.AppendNumber(rnd);

                // Rounds the milliseconds left up to whole seconds: 10001 gives 11, 10000 gives
                // 10, and 1 gives 1. The display therefore only reaches 0 when no time is left.
                int pt = (stage.TargetManager.RoundTimeleft + 999) / 1000;
                if (pt <= 10)
                {// flash time
                    // The colour toggles every half second: 9700 / 500 = 19 is odd, so the text
                    // turns red, while 9400 / 500 = 18 is even, so it stays white.
                    if (stage.TargetManager.RoundTimeleft / 500 % 2 == 1)
                        time.Diffuse = Vector3.UnitX;
                    else
                        time.Diffuse = Vector3.One;
                }
                time.StringBuilder.Length = 0;
                time.StringBuilder.AppendNumber(pt, 2, AppendNumberOptions.DecimalPlaces);

                int sc = this.stage.TargetManager.RoundScore;                
                score.StringBuilder.Length = 0;
                score.StringBuilder.AppendNumber(sc, AppendNumberOptions.PadLeft);
                // The banner is reset every frame and only set again if a tutorial applies. The
                // checks are ordered by priority: the bullseye hint first, then pistol help, then
                // knife help, and only outside multiplayer.
                showTutorialMsg = false;
                if (!stage.IsMultiplayer)
                {
                    // The bullseye hint shows only in the first round, once less than 30000 ms of
                    // round time remain, and while no bullseye has been hit yet.
                    if (stage.TargetManager.CurrentRound == 0 && stage.TargetManager.RoundTimeleft < 30000 && stage.TargetManager.BullseyeHits == 0)
                    {
                        tutorialText.Text = LanguageExtender.Translate("SHOOT_BULLSEYES");
                        showTutorialMsg = true;
                    }
                    else if (pistolTutorialTime != 0 && pistolTutorialRound == stage.TargetManager.CurrentRound && stage.Timer.TimeSince(pistolTutorialTime) <= 5000)
                    {
                        tutorialText.Text = LanguageExtender.Translate("PISTOL_TARGET_HELP");
                        showTutorialMsg = true;
                    }
                    else if (knifeTutorialTime != 0 && knifeTutorialRound == stage.TargetManager.CurrentRound && stage.Timer.TimeSince(knifeTutorialTime) <= 5000)
                    {
                        tutorialText.Text = LanguageExtender.Translate("KNIFE_TARGET_HELP");
                        showTutorialMsg = true;
                    }
                }

                if (!showTutorialMsg)
                {
                    tutorialItem.Visible = false;
                }
                else if ((int)(Quasar.Global.Timer.DefaultTimer.TotalTimeSeconds * 8) % 6 != 0)
                {
                    tutorialItem.Visible = true;
                }
                else
                {
                    tutorialItem.Visible = false;
                }
            }

            base.DoUpdate();
        }
    }
}
