/*
 * Shows a fading-in end-of-round banner and raises OnFinish once it has been visible long enough.
 * In single player, Show builds the translated round label, the one-based round number and
 * "completed" or "failed". In multiplayer it compares its own and the opponent's scores to pick
 * win, lose or draw, each in its own color. Show also stamps the timer's total time; DoUpdate
 * hides the item and calls the subscribers once more than 2000 timer units have passed.
 */
using System;
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.Language;
using Quasar.Meshes.Text;

namespace FiringRange2.Items.Game.HUD
{
    internal class RoundEndedItem : RenderItem
    {
        private TextMesh text;

        private Action finishHandler;
        
        public event Action OnFinish {
            add {
                finishHandler += value;
            }
            remove {
                finishHandler -= value;
            }
        }

        private Stage stage;
        private long appearTime;

        public RoundEndedItem(Stage stage)
        {
            this.stage = stage;
            this.text = new TextMesh(Quasar.GameUtils.Template.GameTemplate.TitleFont, new TextDrawProperties(HorizontalAlignment.Center), 40, true);
            this.addMesh(this.text);
            this.Transform.Translation = new Vector3(0f, 0f, 0f);
            this.Visible = false;
        }

        public void Show()
        {
            this.Visible = true;
            this.text.Alpha = 0f;

            // Show expects the persistent data to be arcade data, because the result of the
            // as-cast is read directly.
            var persdata = GameManager.PersistentData as ArcadePersistentGameData;
            if (!persdata.IsMultiplayer) {
                this.text.StringBuilder.Length = 0;
                this.text.StringBuilder.Append(LanguageExtender.Translate("ROUND"));
                this.text.StringBuilder.Append(" ");
                // CurrentRound is zero-based here, so an index of 2 is shown as 3.
                this.text.StringBuilder.AppendNumber(this.stage.TargetManager.CurrentRound + 1);
                this.text.StringBuilder.Append(" ");
                if (this.stage.TargetManager.RoundPassed) {
                    this.text.StringBuilder.Append(LanguageExtender.Translate("COMPLETED"));
                    this.text.Diffuse = Vector3.One;
                } else {
                    this.text.StringBuilder.Append(LanguageExtender.Translate("FAILED"));
                    // UnitX is (1,0,0), which gives red text for a failed round or a loss.
                    // Vector3.One gives white.
                    this.text.Diffuse = Vector3.UnitX;
                }
            } else {
                // Is multiplayer

                if (persdata.Multiplayer.OpponentStageData.Score > persdata.Multiplayer.OwnStageData.Score) {
                    this.text.Text = LanguageExtender.Translate("YOU_LOSE");
                    this.text.Diffuse = Vector3.UnitX;
                } else if (persdata.Multiplayer.OpponentStageData.Score < persdata.Multiplayer.OwnStageData.Score) {
                    this.text.Text = LanguageExtender.Translate("YOU_WIN");
                    this.text.Diffuse = Vector3.One;
                } else {
                    this.text.Text = LanguageExtender.Translate("DRAW");
                    // (1,1,0) gives yellow text for a tie.
                    this.text.Diffuse = new Vector3(1f, 1f, 0f);
                }
            }
            this.appearTime = Timer.DefaultTimer.TotalTime;
        }

        protected override void DoUpdate()
        {
            if (this.Visible) {
                // Visible is cleared before the handler runs, so the subscribers are called once
                // for each Show.
                if (Timer.DefaultTimer.TimeSince(this.appearTime) > 2000L) {
                    this.Visible = false;
                    if (finishHandler != null) {
                        finishHandler();
                    }
                }
                // Moves alpha toward 1 with GameMath.Damping at 0.975, starting from the 0 that
                // Show sets.
                this.text.Alpha = GameMath.Damping(this.text.Alpha, 1f, 0.975f);
            }
            base.DoUpdate();
        }
    }
}
