/*
 * Draws the head-to-head multiplayer HUD. It has fixed labels for the score difference, both
 * gamertags and the time, plus four text meshes that are rewritten on every update. The
 * constructor reads the gamertags once, so the arcade persistent data must already hold the local
 * gamer and the opponent when the item is built. Each update shows the HUD only while the stage is
 * playable. It then formats the remaining round time and both scores from the persistent
 * multiplayer data, and colours and scales them by who is ahead.
 */
using System.Text;

using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Language;
using Quasar.GameUtils.Logic.Mode;
using Quasar.Global;
using Quasar.Meshes.Text;

using Quasar.GameUtils.Game;

using Quasar.GameUtils.Network;
using FiringRange2.Logic.Mode.Arcade;

namespace FiringRange2.Items.Game.HUD
{
    class MultiPlayerHUDItem : RenderItem
    {
        /// <summary>
        /// Queried on every update for playability and for the round time left.
        /// </summary>
        private Logic.Stage.Stage stage;

        private TextMesh time;

        private TextMesh diffScore;

        private TextMesh ownScore;

        private TextMesh otherScore;

        public MultiPlayerHUDItem(Logic.Stage.Stage stage)
        {
            this.stage = stage;

            ArcadePersistentGameData gameData = GameManager.PersistentData as ArcadePersistentGameData;
            // Positions are offsets from 0 that use 0.45 of the pseudo back buffer size to place
            // text near the edges. The left and right items mirror each other around x = 0. Each
            // label's y is 50 more than the y of the value mesh it names.
            TextMesh diffLabel = new TextMesh(Template.ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(0, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Center), 16, false);
            diffLabel.Text = LanguageExtender.Translate("DIFF");
            addMesh(diffLabel);

            diffScore = new TextMesh(Template.ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(0, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Center), 16, true);
            addMesh(diffScore);

            TextMesh localLabel = new TextMesh(Template.ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Left), 16, false);
            // gameData comes from an as cast, so PersistentData must be an
            // ArcadePersistentGameData with Multiplayer and both gamers set, or these reads throw
            // a NullReferenceException.
            localLabel.Text = gameData.Multiplayer.LocalGamer.Gamer.Gamertag.ToUpper();
            addMesh(localLabel);

            ownScore = new TextMesh(Template.ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Left), 34, true);
            addMesh(ownScore);

            TextMesh opponentLabel = new TextMesh(Template.ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25), HorizontalAlignment.Right), 16, false);
            opponentLabel.Text = gameData.Multiplayer.OpponentData.Gamer.Gamer.Gamertag.ToUpper();
            addMesh(opponentLabel);

            otherScore = new TextMesh(Template.ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(Camera2D.PseudoBackBufferWidth * 0.45f - 15, Camera2D.PseudoBackBufferHeight * 0.45f - 25 - 50), HorizontalAlignment.Right), 34, true);
            addMesh(otherScore);

            TextMesh localTimeLabel = new TextMesh(Template.ExtendedGameTemplate.HUDFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.4f + 25 + 50), HorizontalAlignment.Left), 16, false);
            localTimeLabel.Text = LanguageExtender.Translate("TIME");
            addMesh(localTimeLabel);

            time = new TextMesh(Template.ExtendedGameTemplate.HUDBigFont, new TextDrawProperties(new Vector2(-Camera2D.PseudoBackBufferWidth * 0.45f + 15, -Camera2D.PseudoBackBufferHeight * 0.4f + 25), HorizontalAlignment.Left), 32, true);
            addMesh(time);
        }

        protected override void DoUpdate()
        {
            // Visibility is decided again on every update, and nothing below runs while the stage
            // is not playable, so the meshes keep their last text until play resumes.
            Visible = stage.IsInPlayableState;

            if (Visible)
            {
                // Rounds the milliseconds left up to whole seconds: 10001 ms gives 11, 1 ms gives
                // 1, and 0 ms gives 0.
                int reducedTime = (stage.TargetManager.RoundTimeleft + 999) / 1000;

                // In the last ten seconds the time flashes between red (UnitX) and white every 500
                // ms. At 9000 ms, 9000/500 = 18 is even, so it is white; at 8900 ms, 17 is odd, so
                // it is red.
                if (reducedTime <= 10)
                {
                    if ((stage.TargetManager.RoundTimeleft / 500) % 2 == 1)
                    {
                        time.Diffuse = Vector3.UnitX;
                    }
                    else
                    {
                        time.Diffuse = Vector3.One;
                    }
                }

                // Clearing Length and appending rewrites the mesh's own StringBuilder in place
                // rather than assigning a new string.
                time.StringBuilder.Length = 0;
                time.StringBuilder.AppendNumber((float) reducedTime, 2, AppendNumberOptions.TrimZeros);

                ArcadePersistentGameData gameData = GameManager.PersistentData as ArcadePersistentGameData;
                int own = gameData.Multiplayer.OwnStageData.Score;
                ownScore.StringBuilder.Length = 0;
                ownScore.StringBuilder.AppendNumber(own, AppendNumberOptions.NumberGroup);


                int other = gameData.Multiplayer.OpponentStageData.Score;
                otherScore.StringBuilder.Length = 0;
                otherScore.StringBuilder.AppendNumber(other, AppendNumberOptions.NumberGroup);

                // A positive diff means the local player leads, and PositiveSign shows that with a
                // leading sign.
                int diff = own - other;
                diffScore.StringBuilder.Length = 0;
                diffScore.StringBuilder.AppendNumber(diff, AppendNumberOptions.PositiveSign | AppendNumberOptions.NumberGroup);

                // The difference fades from grey (0.8) toward green when ahead and toward red when
                // behind, and reaches full colour at 15000 points. A lead of 7500 gives 0.5,
                // halfway to green; a tie takes the else branch with 0, plain grey.
                if (diff > 0)
                {
                    diffScore.Diffuse = Vector3.Lerp(new Vector3(.8f), new Vector3(0, .8f, 0), GameMath.Clamp(0, 1, diff / 15000f));
                }
                else
                {
                    diffScore.Diffuse = Vector3.Lerp(new Vector3(.8f), new Vector3(.8f, 0, 0), GameMath.Clamp(0, 1, -diff / 15000f));
                }

                // The leader's score is drawn at 1.2 and the other at 0.8; on a tie both are 0.8.
                otherScore.Scale = diff < 0 ? 1.2f : 0.8f;
                ownScore.Scale = diff > 0 ? 1.2f : 0.8f;
            }

            base.DoUpdate();
        }
    }
}
