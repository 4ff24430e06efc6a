/*
 * Builds the panel once: background rectangles, headers, range and period labels, input hints, and
 * one ProHighScoreEntry per score on a page, each holding position, name, score and level text
 * meshes. Every update, DoUpdate writes the selector's current page into those meshes and
 * refreshes the range and period labels. The selector owns paging and the period. The node only
 * reads PageEntries, Page, ScoresPerPage and PeriodName, plus the score organizer's range filter.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GameUtils.Template.Controls;
using Quasar.Meshes.Text;
using Quasar.Meshes;
using Quasar.Elements.Cameras;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Meshes;
using Quasar.Input;
using Quasar.Language;
using FiringRange2.Scores;
using FiringRange2.Logic.Mode.Arcade;
using Quasar.Global;

namespace FiringRange2.Template.Controls
{
    /// <summary>
    /// Table of high-score rows drawn as meshes; the node builds the layout, keeps the selector and
    /// one ProHighScoreEntry per visible row, and fills the rows from the selector on update.
    /// </summary>
    class ProHighScoresNode : RenderItem
    {
        ProHighscores<GameHighscore> selector;
        List<ProHighScoreEntry> entries = new List<ProHighScoreEntry>();

        TextMesh filterText;
        TextMesh periodText;

        public ProHighScoresNode(ProHighscores<GameHighscore> selector)
        {
            Element noScaleElement = new Element();
            // This child sits 235 units down, directly under the node rather than inside
            // scoresLayout, so the commonScale applied below does not reach it.
            noScaleElement.Transform.Translation = new Vector3(0, -235, 0);
            addChild(noScaleElement);

            // The scale grows with the pseudo back-buffer height. A height of 720 gives 1, and
            // 1080 gives (490 + 180) / 490, about 1.37. The 490 matches the panel height.
            float commonScale = (490 + (Camera2D.PseudoBackBufferHeight - 720) * 0.5f) / 490;

            RenderItem scoresLayout = new RenderItem();
            // The panel is 700 by 490 with a 660 by 400 inner block offset by 25. A 660 by 58
            // strip centred at -201 lies under the footer labels at -180 and -212.
            HUDRectangle rect = new HUDRectangle(new Vector2(700, 490));
            HUDDetailRectangle detailRect = new HUDDetailRectangle(new Vector2(660, 400));
            detailRect.Offset = new Vector2(0, 25);

            HUDDetailRectangle detailRect2 = new HUDDetailRectangle(new Vector2(660, 58));
            detailRect2.Offset = new Vector2(0, -201);

            scoresLayout.addMesh(rect);
            scoresLayout.addMesh(detailRect);
            scoresLayout.addMesh(detailRect2);


            // The row count is fixed from ScoresPerPage at construction, and DoUpdate fills at
            // most this many rows.
            for (int i = 0; i < selector.ScoresPerPage; i++)
            {
                ProHighScoreEntry ent = new ProHighScoreEntry();
                // Rows step 24 units down from y 185, so row 0 is at 185 and row 9 at -31. The
                // position (-315) and name (-250) columns are left-aligned, and the score (245)
                // and level (315) columns are right-aligned, lining up with the headers at y 215.
                ent.pos = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1f, new Vector2(-315, 185 - 24 * i), HorizontalAlignment.Left), 8, true);

                ent.score = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1f, new Vector2(245, 185 - 24 * i), HorizontalAlignment.Right), 40, true);

                ent.gamertag = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1f, new Vector2(-250, 185 - 24 * i), HorizontalAlignment.Left), 40, false);

                ent.level = new TextMesh(GameTemplate.StandardFont,
                    new TextDrawProperties(1f, new Vector2(315, 185 - 24 * i), HorizontalAlignment.Right), 40, true);

                // All four row texts are drawn at 0.7 scale, smaller than the headers, which use
                // scale 1.
                ent.pos.Scale = ent.score.Scale = ent.gamertag.Scale = ent.level.Scale = 0.7f;

                entries.Add(ent);                

                scoresLayout.addMesh(ent.pos);
                scoresLayout.addMesh(ent.score);
                scoresLayout.addMesh(ent.gamertag);
                scoresLayout.addMesh(ent.level);
            }

            // The range and period labels start empty and are set in DoUpdate on every update.
            filterText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -180), HorizontalAlignment.Left), 20, true);
            scoresLayout.addMesh(filterText);

            periodText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-325, -212), HorizontalAlignment.Left), 20, true);
            scoresLayout.addMesh(periodText);

            TextMesh leftText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -180), HorizontalAlignment.Left), 20, false);
            // The hint texts put the left and right menu input glyphs in front of their translated
            // labels.
            leftText.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.GoLeft) + LanguageExtender.Translate("MY_BEST_SCORE");
            scoresLayout.addMesh(leftText);

            TextMesh rightText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(-75, -212), HorizontalAlignment.Left), 20, false);
            rightText.Text = InputManager.GetInputGlyph(InputManager.MenuInputCodes.GoRight) + LanguageExtender.Translate("CHALLENGE");
            scoresLayout.addMesh(rightText);

            TextMesh helpText = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(0.75f, new Vector2(325, -196), HorizontalAlignment.Right), 40, false);
            helpText.Text = LanguageExtender.Translate("HIGH_SCORES_INSTRUCTIONS");
            scoresLayout.addMesh(helpText);

            TextMesh scoreHeader = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, new Vector2(230, 215), HorizontalAlignment.Right), 40, false);
            scoreHeader.Diffuse = GameTemplate.DialogTitleColor;
            scoreHeader.Text = Quasar.Language.LanguageManager.Texts["SCORE"];
            scoresLayout.addMesh(scoreHeader);

            TextMesh levelHeader = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, new Vector2(315, 215), HorizontalAlignment.Right), 40, false);
            levelHeader.Diffuse = GameTemplate.DialogTitleColor;
            levelHeader.Text = Quasar.Language.LanguageManager.Texts["LEVEL"];
            scoresLayout.addMesh(levelHeader);

            TextMesh posHeader = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, new Vector2(-315, 215), HorizontalAlignment.Left), 40, false);
            posHeader.Diffuse = GameTemplate.DialogTitleColor;
            posHeader.Text = "#";
            scoresLayout.addMesh(posHeader);

            TextMesh nameHeader = new TextMesh(GameTemplate.StandardFont, new TextDrawProperties(1f, new Vector2(-250, 215), HorizontalAlignment.Left), 40, false);
            nameHeader.Diffuse = GameTemplate.DialogTitleColor;
            nameHeader.Text = Quasar.Language.LanguageManager.Texts["NAME"];
            scoresLayout.addMesh(nameHeader);

            // The whole table is shifted 30 units down and scaled uniformly by commonScale, which
            // also scales all the row and header positions set above.
            scoresLayout.Transform.Translation = new Vector3(0, -30, 0);
            scoresLayout.Transform.Scale = new Vector3(commonScale);            

            addChild(scoresLayout);

            // Stored after the layout is built. The constructor itself only needed ScoresPerPage
            // from the parameter.
            this.selector = selector;
        }

        /// <summary>
        /// Fills the rows from the selector's current page, blanking rows past its last score, and
        /// the range filter and period labels.
        /// </summary>
        protected override void DoUpdate()
        {
            List<GameHighscore> page = selector.PageEntries;
            for (int i = 0; i < entries.Count; i++)
            {
                bool used = i < page.Count;
                // Positions count across pages: on page 2 with 10 scores per page, row 0 shows 21.
                // Rows past the page's entry count are blanked, so a short last page leaves no
                // stale text from a previous page.
                entries[i].pos.Text = used ? (selector.Page * selector.ScoresPerPage + i + 1).ToString() : "";
                entries[i].gamertag.Text = used ? page[i].Gamer : "";
                entries[i].score.Text = used ? page[i].Score.LongToString("#,0") : "";
                entries[i].level.Text = used ? page[i].Level.ToString() : "";
            }

            // The label follows the organizer's range filter: Short shows SHORT_RANGE, and any
            // other value shows LONG_RANGE.
            filterText.Text = LanguageExtender.Translate(GameScoreManager.Instance.ScoreOrganizer.RangeFilter == ArcadePersistentGameData.Ranges.Short ? "SHORT_RANGE" : "LONG_RANGE");
            periodText.Text = selector.PeriodName;

            base.DoUpdate();
        }

        public override void Dispose()
        {           
            base.Dispose();
        }
    }
}
