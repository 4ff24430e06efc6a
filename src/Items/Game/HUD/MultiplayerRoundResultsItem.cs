/*
 * Builds a hidden results panel for a multiplayer round and fills it from the arcade persistent
 * data when Show is called, with the win, lose or draw heading, both gamertags, and each side's
 * score, accuracy and hits. The constructor works out every rectangle once by splitting a box
 * sized from the pseudo back buffer again and again with Layout2D helpers, then attaches frames,
 * fixed labels and value texts to those rectangles. After Show, DoUpdate waits 1000 timer units
 * before it reveals the OK prompt and accepts menu input. Confirming hides the panel and raises
 * OnConfirm, and Dispose releases the appear sound.
 */
using FiringRange2.Logic.Mode.Arcade;
using FiringRange2.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Audios;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Meshes;
using Quasar.GameUtils.Template;
using Quasar.Global;
using Quasar.Input;
using Quasar.Language;
using Quasar.Meshes.Text;
using System;
using LayoutData = Quasar.Global.Layout2D.LayoutData;

namespace FiringRange2.Items.Game.HUD
{
    class MultiplayerRoundResultsItem : RenderItem
    {
        /// <summary>
        /// Close raises this after the player confirms with the menu interact input, and only when
        /// it has at least one subscriber.
        /// </summary>
        public event Action OnConfirm;

        Stage stage;
        TextBoxMesh resultText;
        TextBoxMesh yourScore;
        TextBoxMesh yourAccuracy;
        TextBoxMesh yourHits;
        TextBoxMesh opponentScore;
        TextBoxMesh opponentAccuracy;
        TextBoxMesh opponentHits;
        TextBoxMesh buttonsText;
        RenderItem buttons;

        SimpleAudio appearSound;

        TextBoxMesh yourName;
        TextBoxMesh opponentName;

        /// <summary>
        /// Show records the default timer's total time here, and DoUpdate measures against it to
        /// delay the OK prompt.
        /// </summary>
        long showTime;

        public MultiplayerRoundResultsItem(Stage stage)
        {
            this.stage = stage;

            {
                // The panel box is 65% of the pseudo back buffer in each dimension, and every
                // later rectangle is derived from it, so changing this rescales the whole panel.
                LayoutData layout = new LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.65f, Camera2D.PseudoBackBufferHeight * 0.65f));

                // Background
                HUDRectangle back = new HUDRectangle(layout);
                addMesh(back);

                // Inside border
                LayoutData insideBorder;
                // A 15-unit margin inside the background is the starting area for all content.
                Layout2D.InsideBorderLayout(layout, 15, out insideBorder);

                // Split
                LayoutData upper, result;
                // Splits the bordered area vertically, with a 40-unit fixed part and no gap, into
                // upper and result. Upper later holds the OK prompt, and result holds the heading
                // and both score columns.
                Layout2D.VerticalFloatFixedLayout(insideBorder, 40, 0, out upper, out result);

                // Hide a bit lower than the border
                LayoutData inResult;
                // A second 15-unit margin keeps the contents inside the centerDetail frame, which
                // is drawn over the whole of result.
                Layout2D.InsideBorderLayout(result, 15, out inResult);

                // Again
                LayoutData titleLayout, scoreLayout;
                // An 80-unit fixed band at the top becomes the heading area, and the rest holds
                // the two score columns.
                Layout2D.VerticalFixedFloatLayout(inResult, 80, 0, out titleLayout, out scoreLayout);

                // One more time for the score layout
                LayoutData dLeftScore, dRightScore;
                LayoutData leftScore, rightScore;
                // A grid of 2 cells by 1 with a 20-unit gap. Index 0 is the left column, filled
                // with the local player's values, and index 1 is the right column, filled with the
                // opponent's values.
                Layout2D.GridLayout(scoreLayout, 2, 1, 20, 0, out leftScore);
                Layout2D.GridLayout(scoreLayout, 2, 1, 20, 1, out rightScore);

                // Insset it again because we cannot stand HUDDetailRectangles without it
                Layout2D.InsideBorderLayout(leftScore, 15, out dLeftScore);
                Layout2D.InsideBorderLayout(rightScore, 15, out dRightScore);

                // I need like 10 more points for the header
                Layout2D.InsideHorizontalBorderLayout(dLeftScore, 10, out dLeftScore);
                Layout2D.InsideHorizontalBorderLayout(dRightScore, 10, out dRightScore);

                // Increase them for the larger heading text
                LayoutData headerLeft, headerRight;
                // A 32-unit header band with a 5-unit gap holds the gamertag. The remainder is
                // written back into dLeftScore and dRightScore for the stat rows.
                Layout2D.VerticalFixedFloatLayout(dLeftScore, 32, 5, out headerLeft, out dLeftScore);
                Layout2D.VerticalFixedFloatLayout(dRightScore, 32, 5, out headerRight, out dRightScore);
                
                // Split
                LayoutData lScoreRL, lAccRL, lHitsRL;
                LayoutData rScoreRL, rAccRL, rHitsRL;
                // Fille the rest
                Layout2D.GridLayout(dLeftScore, 1, 3, 5, 0, out lScoreRL);
                Layout2D.GridLayout(dLeftScore, 1, 3, 5, 1, out lAccRL);
                Layout2D.GridLayout(dLeftScore, 1, 3, 5, 2, out lHitsRL);
                Layout2D.GridLayout(dRightScore, 1, 3, 5, 0, out rScoreRL);
                Layout2D.GridLayout(dRightScore, 1, 3, 5, 1, out rAccRL);
                Layout2D.GridLayout(dRightScore, 1, 3, 5, 2, out rHitsRL);

                // Linebreak
                LayoutData lScoreTitle, lScoreValue, lAccTitle, lAccValue, lHitsTitle, lHitsValue;
                LayoutData rScoreTitle, rScoreValue, rAccTitle, rAccValue, rHitsTitle, rHitsValue;
                // Each row is split into a 30-unit label band and a value area after it, with a
                // 2-unit gap.
                Layout2D.VerticalFixedFloatLayout(lScoreRL, 30, 2, out lScoreTitle, out lScoreValue);
                Layout2D.VerticalFixedFloatLayout(lAccRL, 30, 2, out lAccTitle, out lAccValue);
                Layout2D.VerticalFixedFloatLayout(lHitsRL, 30, 2, out lHitsTitle, out lHitsValue);
                Layout2D.VerticalFixedFloatLayout(rScoreRL, 30, 2, out rScoreTitle, out rScoreValue);
                Layout2D.VerticalFixedFloatLayout(rAccRL, 30, 2, out rAccTitle, out rAccValue);
                Layout2D.VerticalFixedFloatLayout(rHitsRL, 30, 2, out rHitsTitle, out rHitsValue);

                // Now implement it :D
                HUDDetailRectangle centerDetail = new HUDDetailRectangle(result);
                addMesh(centerDetail);

                HUDDetailRectangle leftDetail = new HUDDetailRectangle(leftScore);
                addMesh(leftDetail);

                HUDDetailRectangle rightDetail = new HUDDetailRectangle(rightScore);
                addMesh(rightDetail);

                // Text meshes
                resultText = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, titleLayout, 1, VerticalAlignment.Middle), 50);
                resultText.Diffuse = GameTemplate.TitleColor;
                addMesh(resultText);

                // The gamertag headers are filled in Show, and both use half scale in the header
                // bands.
                yourName = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, headerLeft, 0.5f, VerticalAlignment.Middle), 50);
                addMesh(yourName);

                opponentName = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, headerRight, 0.5f, VerticalAlignment.Middle), 50);
                addMesh(opponentName);
                
                // The label meshes get their translated text once, here. The value meshes, built
                // with the extra true argument, are written through their StringBuilder in Show.
                TextBoxMesh lScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lScoreTitle, 0.5f, VerticalAlignment.Middle), 50);
                lScore.Text = LanguageExtender.Translate("SCORE_CAPS");
                lScore.Diffuse = GameTemplate.TitleColor;
                addMesh(lScore);

                yourScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, lScoreValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(yourScore);

                TextBoxMesh rScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, rScoreTitle, 0.5f, VerticalAlignment.Middle), 50);
                rScore.Text = LanguageExtender.Translate("SCORE_CAPS");
                rScore.Diffuse = GameTemplate.TitleColor;
                addMesh(rScore);

                opponentScore = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, rScoreValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(opponentScore);

                TextBoxMesh lAccuracy = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lAccTitle, 0.5f, VerticalAlignment.Middle), 50);
                lAccuracy.Text = LanguageExtender.Translate("ACCURACY");
                lAccuracy.Diffuse = GameTemplate.TitleColor;
                addMesh(lAccuracy);

                yourAccuracy = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, lAccValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(yourAccuracy);

                TextBoxMesh rAccuracy = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, rAccTitle, 0.5f, VerticalAlignment.Middle), 50);
                rAccuracy.Text = LanguageExtender.Translate("ACCURACY");
                rAccuracy.Diffuse = GameTemplate.TitleColor;
                addMesh(rAccuracy);

                opponentAccuracy = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, rAccValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(opponentAccuracy);

                TextBoxMesh lHits = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, lHitsTitle, 0.5f, VerticalAlignment.Middle), 50);
                lHits.Text = LanguageExtender.Translate("HITS");
                lHits.Diffuse = GameTemplate.TitleColor;
                addMesh(lHits);

                yourHits = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, lHitsValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(yourHits);

                TextBoxMesh rHits = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Center, rHitsTitle, 0.5f, VerticalAlignment.Middle), 50);
                rHits.Text = LanguageExtender.Translate("HITS");
                rHits.Diffuse = GameTemplate.TitleColor;
                addMesh(rHits);

                opponentHits = new TextBoxMesh(GameTemplate.TitleFont, new TextBoxDrawProperties(HorizontalAlignment.Left, rHitsValue, 0.75f, VerticalAlignment.Middle), 50, true);
                addMesh(opponentHits);

                // Buttons
                buttonsText = new TextBoxMesh(GameTemplate.StandardFont, new TextBoxDrawProperties(HorizontalAlignment.Center, upper, 1f, VerticalAlignment.Middle), 50, true);
                buttons = new RenderItem(buttonsText);
                buttons.Visible = false;
                addChild(buttons);
            }

            // The panel starts hidden, and only Show makes it visible.
            Visible = false;
            // The sound is looked up by key in SoundEffectManager, and it is released in Dispose.
            appearSound = new SimpleAudio(SoundEffectManager.SoundEffects["WindowAppearSound"]);
        }

        /// <summary>
        /// Casts GameManager.PersistentData to ArcadePersistentGameData and reads its multiplayer
        /// data without null checks, so it needs arcade persistent data that holds both players'
        /// results.
        /// </summary>
        public void Show()
        {
            appearSound.Start();

            Visible = true;

            ArcadePersistentGameData persistentData = GameManager.PersistentData as ArcadePersistentGameData;

            // Only the scores decide the heading: 1200 against 1200 gives DRAW whatever the
            // accuracy or hits are.
            if (persistentData.Multiplayer.OwnStageData.Score > persistentData.Multiplayer.OpponentStageData.Score)
            {
                resultText.Text = LanguageExtender.Translate("YOU_WIN");
            }
            else if (persistentData.Multiplayer.OwnStageData.Score < persistentData.Multiplayer.OpponentStageData.Score)
            {
                resultText.Text = LanguageExtender.Translate("YOU_LOSE");
            }
            else
            {
                resultText.Text = LanguageExtender.Translate("DRAW");
            }

            // Both gamertags are upper-cased for the headers.
            opponentName.Text = persistentData.Multiplayer.OpponentData.Gamer.Gamer.Gamertag.ToUpper();
            yourName.Text = persistentData.Multiplayer.OwnData.Gamer.Gamer.Gamertag.ToUpper();

            // Setting Length to 0 clears the builder, so a repeated Show call replaces the earlier
            // value instead of appending to it.
            yourScore.StringBuilder.Length = 0;
            yourScore.StringBuilder.AppendNumber(persistentData.Multiplayer.OwnStageData.Score, AppendNumberOptions.ThousandsSeparator);

            opponentScore.StringBuilder.Length = 0;
            opponentScore.StringBuilder.AppendNumber(persistentData.Multiplayer.OpponentStageData.Score, AppendNumberOptions.ThousandsSeparator);

            yourAccuracy.StringBuilder.Length = 0;
            // Accuracy is stored as a fraction, scaled by 100 and written with one decimal place,
            // so 0.873 becomes 87.3 followed by a percent sign.
            yourAccuracy.StringBuilder.AppendNumber(persistentData.Multiplayer.OwnStageData.Accuracy * 100, 1, AppendNumberOptions.None);
            yourAccuracy.StringBuilder.Append("%");

            opponentAccuracy.StringBuilder.Length = 0;
            opponentAccuracy.StringBuilder.AppendNumber(persistentData.Multiplayer.OpponentStageData.Accuracy * 100, 1, AppendNumberOptions.None);
            opponentAccuracy.StringBuilder.Append("%");

            yourHits.StringBuilder.Length = 0;
            yourHits.StringBuilder.AppendNumber(persistentData.Multiplayer.OwnStageData.Hits);

            opponentHits.StringBuilder.Length = 0;
            opponentHits.StringBuilder.AppendNumber(persistentData.Multiplayer.OpponentStageData.Hits);

            buttonsText.StringBuilder.Length = 0;
            // The prompt is the glyph for the MenuOk input, a space and the translated OK, rebuilt
            // on each Show.
            buttonsText.StringBuilder.Append(InputManager.GetInputGlyph(InputManager.MenuInputCodes.MenuOk));
            buttonsText.StringBuilder.Append(" ");
            buttonsText.StringBuilder.Append(LanguageExtender.Translate("OK"));

            // Recording the time and hiding the prompt make every Show restart the delay, even if
            // the panel was shown before.
            showTime = Quasar.Global.Timer.DefaultTimer.TotalTime;

            buttons.Visible = false;
        }

        /// <summary>
        /// Hides the panel and then notifies any OnConfirm subscribers. It is reached only from
        /// DoUpdate after the delay.
        /// </summary>
        void Close()
        {
            Visible = false;

            if (OnConfirm != null)
            {
                OnConfirm();
            }
        }

        protected override void DoUpdate()
        {
            if (Visible)
            {
                // Until 1000 timer units have passed since Show, the prompt stays hidden and
                // MenuInteract is not checked, so input in that window cannot close the panel.
                if (Timer.DefaultTimer.TimeSince(showTime) > 1000)
                {
                    buttons.Visible = true;

                    if (InputManager.MenuInteract())
                    {
                        Close();
                    }
                }
            }

            base.DoUpdate();
        }

        public override void Dispose()
        {
            // The null check and the reset to null mean a second Dispose call skips disposing the
            // sound again.
            if (appearSound != null)
            {
                appearSound.Dispose();
                appearSound = null;
            }

            base.Dispose();
        }
    }
}
