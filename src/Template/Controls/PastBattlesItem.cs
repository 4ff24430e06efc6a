/*
 * Displays a page of past battle results as ten stacked rows. Each row shows a numbered index, the
 * opponent with a rank, a date, both scores, a weapon icon and a background tinted by the outcome.
 * The outer item builds the rows once and fills them from the service's current entries at
 * construction and each time the service raises OnMove. Rows left without an entry are hidden.
 * Each PastBattleDetailsItem lays out its meshes once, and its contents change only through
 * SetResult or Hide.
 */
using System.Collections.Generic;
using FiringRange2.Logic;
using static FiringRange2.Logic.Mode.Arcade.PastBattles;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Elements.Cameras;
using Quasar.Global;
using static Quasar.Global.Layout2D;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Template;
using Quasar.GameUtils;
using Quasar.GameUtils.Logic;
using Quasar.GameUtils.Network;
using Quasar.GameUtils.Template;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;

namespace FiringRange2.Template.Controls
{
    class PastBattlesItem : RenderItem
    {

        private PastBattles pastBattles; 
        /// <summary>
        /// Holds the ten row items in top-to-bottom order, and UpdateData addresses them by
        /// position.
        /// </summary>
        private List<PastBattleDetailsItem> foundGames = new List<PastBattleDetailsItem>(8);

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PastBattlesItem"/> class.
        /// </summary>
        /// <param name="pastBattles">The service.</param>
        public PastBattlesItem(PastBattles pastBattles)
        {
            this.pastBattles = pastBattles;

            // The panel is 2.25 times the template's button width wide and half the pseudo back
            // buffer height minus 10 tall. It is then inset horizontally by 16.
            LayoutData layoutData = new LayoutData(
                                        new Vector2(0, 0),
                                        new Vector2(((Quasar.GUI.Template.Template)Quasar.GameUtils.Template.GameTemplate.Instance).GetButtonSize(null).X * 2.25f,
                                                    Camera2D.PseudoBackBufferHeight * 0.5f - 10));
            Layout2D.InsideHorizontalBorderLayout(layoutData, 16, out layoutData);

            for (int i = 0; i < 10; i++)
            {
                LayoutData rowLayoutData;
                // Splits the panel into a grid of 1 column and 10 rows and takes row i, so every
                // row gets an equal share of the height.
                Layout2D.GridLayout(layoutData, 1, 10, 0, i, out rowLayoutData);
                PastBattleDetailsItem battleDetailsItem = new PastBattleDetailsItem(rowLayoutData);
                foundGames.Add(battleDetailsItem);
                addChild(battleDetailsItem);
            }

            // Refreshes on every move so the rows follow the service's current page. The
            // UpdateData call below fills them before any move happens.
            pastBattles.OnMove += challengeList_OnMove;
            UpdateData();
        }

        private void challengeList_OnMove(PastBattles obj)
        {
            // Plays the move sound before the rows are refilled.
            Quasar.GameUtils.Template.GameTemplate.MoveAudio.Start();
            UpdateData();
        }

        private void UpdateData()
        {
            // Entry i goes to row i. The page returned must hold at most ten entries, because a
            // larger page would index past the row list.
            List<PastBattleEntry> entries = pastBattles.GetEntries();

            int i = 0;
            for (i = 0; i < entries.Count; i++)
            {
                // Passes the absolute position. For example, with BaseIndex 20, row 0 receives 20
                // and SetResult displays "21.".
                foundGames[i].SetResult(i + pastBattles.BaseIndex, entries[i]);                
            }

            // The loop continues from entries.Count. With 3 entries, rows 3 to 9 are hidden, and
            // with no entries, all ten rows are hidden.
            for (; i < foundGames.Count; i++)
            {
                foundGames[i].Hide();                
            }
        }

        protected override void DoUpdate()
        {
            base.DoUpdate();
        }
        #endregion

        /// <summary>
        /// One reusable row. After Hide it stays invisible until SetResult makes it visible again
        /// and rewrites every text.
        /// </summary>
        public class PastBattleDetailsItem : RenderItem
        {
            private TextBoxMesh opponent;
            private TextBoxMesh score;
            private TextBoxMesh date;
            private TextBoxMesh index;
            private Sized2DRectangleMesh weaponIcon;
            private Sized2DRectangleMesh bg;

            public PastBattleDetailsItem(LayoutData layout)
            {
                // The background covers the whole row before the inner border is applied.
                // SetResult sets its colour for each result.
                bg = new Sized2DRectangleMesh(layout, Vector3.One); 
                addMesh(bg);
                
                Layout2D.InsideHorizontalBorderLayout(layout, 10, out layout);

                LayoutData iconLayout, dateLayout, opponentLayout, scoreLayout ;
                // Splits the inset row into an icon area and a remainder, passing twice the row
                // height as the fixed size and 10 as spacing. The icon area is then held to a 1.5
                // aspect ratio and inset by 3.
                Layout2D.HorizontalFloatFixedLayout(layout, layout.size.Y * 2, 10, out iconLayout, out scoreLayout);
                Layout2D.KeepAspectRatio(iconLayout, 1.5f, out iconLayout);
                Layout2D.InsideBorderLayout(iconLayout, 3, out iconLayout);

                LayoutData indexLayout, scorexLayout;
                // From the remainder, takes a 40-wide index column with spacing 4, then a 140-wide
                // column that holds the date.
                Layout2D.HorizontalFixedFloatLayout(scoreLayout, 40, 4, out indexLayout, out scoreLayout);                
                Layout2D.HorizontalFixedFloatLayout(scoreLayout, 140, 10, out scorexLayout, out scoreLayout);
                
                // Whatever space is left goes 60% to the opponent and the rest to the score, with
                // spacing 10.
                Layout2D.HorizontalRelativeSizeLayout(scoreLayout, 0.6f, 10, out opponentLayout, out scoreLayout);


                index = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.LEFT, indexLayout, 1, VerticalAlignment.BOTTOM), 10, true);
                // All four text boxes are bottom-aligned and shifted by -2 in y.
                index.Offset += new Vector2(0, -2);
                index.Diffuse = GameTemplate.TitleColor;
                addMesh(index);

                opponent = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.LEFT, opponentLayout, 1, VerticalAlignment.BOTTOM), 96, true);
                opponent.Offset +=  new Vector2(0, -2);
                opponent.Diffuse = GameTemplate.TitleColor;
                addMesh(opponent);
                score = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.RIGHT, scoreLayout, 1, VerticalAlignment.BOTTOM), 64, true);
                score.Offset +=  new Vector2(0, -2);

                score.Diffuse = GameTemplate.TitleColor;
                addMesh(score);
                date = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.RIGHT, scorexLayout, 1, VerticalAlignment.BOTTOM), 32, true);
                date.Offset +=  new Vector2(0, -2);
                date.Diffuse = GameTemplate.TitleColor;
                addMesh(date);

                // Starts with the pistol texture, which SetResult replaces for each entry.
                weaponIcon = new Sized2DRectangleMesh(iconLayout, TextureManager.Textures["Weapon_Pistol"]);
                weaponIcon.Diffuse = GameTemplate.TitleColor;
                addMesh(weaponIcon);
            }

            public void SetResult(int index, PastBattleEntry entry)
            {
                Visible = true;
                // Setting Length to 0 empties each reused StringBuilder before appending, so no
                // text from an earlier entry remains.
                this.index.StringBuilder.Length = 0;
                this.index.StringBuilder.AppendNumber(index + 1);
                this.index.StringBuilder.Append(".");

                date.StringBuilder.Length = 0;
                date.StringBuilder.AppendDate(entry.When);                                  
                
                opponent.StringBuilder.Length = 0;
                // The opponent name is upper-cased and followed by the rank in brackets.
                opponent.StringBuilder.Append(entry.Opponent.ToUpper());
                opponent.StringBuilder.Append(" [");
                opponent.StringBuilder.AppendNumber(entry.OpponentRank, AppendNumberOptions.Exactly3);
                opponent.StringBuilder.Append("]");

                score.StringBuilder.Length = 0;
                // The score reads own score first, then the opponent's score, separated by " - ".
                score.StringBuilder.AppendNumber(entry.OwnScore, AppendNumberOptions.Exactly3);
                score.StringBuilder.Append(" - ");
                score.StringBuilder.AppendNumber(entry.OpponentScore, AppendNumberOptions.Exactly3);

                // The outcome chooses the tint: green-dominant for a win, red-dominant for a loss,
                // and (.4, .4, .1) for a tie such as 5 - 5.
                if (entry.OwnScore > entry.OpponentScore)
                {
                    bg.Diffuse = new Vector3(.1f, .4f, .1f);
                }
                else  if (entry.OwnScore < entry.OpponentScore)
                {
                    bg.Diffuse = new Vector3(.4f, .1f, .1f);
                }
                else 
                {
                    bg.Diffuse = new Vector3(.4f, .4f, .1f);
                }


                // Alpha is set on every call, after the colour.
                bg.Alpha = 0.75f;

                // The texture key is "Weapon_" followed by the weapon's category text, so a
                // texture with that key must exist in TextureManager.Textures.
                weaponIcon.Texture = TextureManager.Textures["Weapon_" + SkinManager.GetWeaponCategoryText(entry.Weapon)];
            }

            public void Hide()
            {
                // Only visibility changes, so the row keeps its meshes and can be reused by
                // SetResult.
                Visible = false;
            }
        }
    }
}
