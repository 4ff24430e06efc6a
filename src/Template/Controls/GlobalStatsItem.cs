/*
 * Builds a translucent panel of player statistics and refreshes its text from a GlobalStats object
 * on every update. The constructor lays out label and value text boxes in one column of a grid
 * inside a bordered rectangle. It fills in the labels once, through translation keys, and keeps
 * references to the value boxes. DoUpdate clears each value box's StringBuilder and writes the
 * current numbers into it, so the panel always shows the latest stats without rebuilding any
 * meshes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Elements.Cameras;
using Quasar.Language;
using FiringRange2.Scores;

namespace FiringRange2.Template.Controls
{
	/// <summary>
	/// Render item für globale Stats.
	/// </summary>
	internal class GlobalStatsItem : RenderItem
	{
		#region Interne Variablen
		/// <summary>
		/// Globale Stats.
		/// </summary>
		private GlobalStats stats;

		/// <summary>
		/// Beste Punktzahl Kurzdistanz.
		/// </summary>
		private TextBoxMesh bestShortRangeScore;

		/// <summary>
		/// Beste Punktzahl Langdistanz.
		/// </summary>
		private TextBoxMesh bestLongRangeScore;

		/// <summary>
		/// Ranking Kurzdistanz.
		/// </summary>
		private TextBoxMesh shortRangeRanking;

		/// <summary>
		/// Ranking Langdistanz.
		/// </summary>
		private TextBoxMesh longRangeRanking;

		/// <summary>
		/// Playtime.
		/// </summary>
		private TextBoxMesh playtime;

		/// <summary>
		/// Money.
		/// </summary>
		private TextBoxMesh money;

		/// <summary>
		/// Accuracy.
		/// </summary>
		private TextBoxMesh accuracy;

		/// <summary>
		/// Multiplayer-Rang.
		/// </summary>
		private TextBoxMesh multiplayerRank;

		/// <summary>
		/// Multiplayer-Siege.
		/// </summary>
		private TextBoxMesh multiplayerVictories;
		#endregion

		#region Konstruktor
		/// <summary>
		/// Neues Objekt vom Typ GlobalStatsItem erstellen.
		/// </summary>
		/// <param name="stats">Stats.</param>
		public GlobalStatsItem(GlobalStats stats)
		{
			// The same stats instance is read again on each DoUpdate call, so later changes to it
			// appear on screen without creating a new item.
			this.stats = stats;

			// Linker Rahmen
			Layout2D.LayoutData layout = new Layout2D.LayoutData(new Vector2(Camera2D.PseudoBackBufferWidth * 0.4f - 160, 0), new Vector2(320, 350));
			// The border spans 320 units horizontally starting 160 left of 40% of the pseudo back
			// buffer width, so it is centred on that point; with a width of 1280 it runs from 352
			// to 672 around 512.
			Sized2DRectangleMesh border = new Sized2DRectangleMesh(layout, new Vector3(0));
			// At 0.75 alpha the border is drawn partly transparent, so whatever lies behind the
			// panel stays faintly visible.
			border.Alpha = 0.75f;
			this.addMesh(border);
			Layout2D.LayoutData inner;
			// The text grid is built from inner, the area InsideBorderLayout derives from the
			// border layout with the value 5, rather than from the border layout itself.
			Layout2D.InsideBorderLayout(layout, 5, out inner);

			// Labels.
			Layout2D.LayoutData cell;
			
			// Playtime.
			Layout2D.GridLayout(inner, 2, 12, 0, 0, out cell);
			// Label boxes are left-aligned and get their text once here, while value boxes are
			// right-aligned in the following grid row, keep a field reference and are filled only
			// in DoUpdate.
			TextBoxMesh label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "PLAY_TIME".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 1, out cell);
			// Passing true as the last argument marks the value boxes, whose text is rewritten on
			// every update; the label boxes pass false.
			this.playtime = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(playtime);

			// Money.
			Layout2D.GridLayout(inner, 2, 12, 0, 2, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "MONEY".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 3, out cell);
			this.money = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.money);

			// Accuracy.
			Layout2D.GridLayout(inner, 2, 12, 0, 4, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "ACCURACY".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 5, out cell);
			this.accuracy = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.accuracy);

			// Kurze Distanz.
			Layout2D.GridLayout(inner, 2, 12, 0, 6, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "SHORT_RANGE".Translate();
			// A diffuse of (1, 1, 0) tints section headings yellow to set them apart from the rows
			// under them.
			label.Diffuse = new Vector3(1, 1, 0);
			this.addMesh(label);

			// Row 7 is left unused, which leaves a gap below the section heading; rows 13 and 19
			// are skipped the same way after the next two headings.
			Layout2D.GridLayout(inner, 2, 12, 0, 8, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "BEST_SCORE".Translate();
			// Shifting the label 5 units right indents the rows that belong to a section beneath
			// its heading.
			label.Offset += new Vector2(5, 0);
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 9, out cell);
			this.bestShortRangeScore = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.bestShortRangeScore);

			Layout2D.GridLayout(inner, 2, 12, 0, 10, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Offset += new Vector2(5, 0);
			label.Text = "RANKING".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 11, out cell);
			this.shortRangeRanking = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.shortRangeRanking);

			// Lange Distanz.
			Layout2D.GridLayout(inner, 2, 12, 0, 12, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "LONG_RANGE".Translate();
			label.Diffuse = new Vector3(1, 1, 0);
			this.addMesh(label);

			Layout2D.GridLayout(inner, 2, 12, 0, 14, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "BEST_SCORE".Translate();
			label.Offset += new Vector2(5, 0);
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 15, out cell);
			this.bestLongRangeScore = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.bestLongRangeScore);

			Layout2D.GridLayout(inner, 2, 12, 0, 16, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Offset += new Vector2(5, 0);
			label.Text = "RANKING".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 17, out cell);
			this.longRangeRanking = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.longRangeRanking);

			// Multiplayer-Rang.
			Layout2D.GridLayout(inner, 2, 12, 0, 18, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "MULTIPLAYER".Translate();
			label.Diffuse = new Vector3(1, 1, 0);
			this.addMesh(label);

			Layout2D.GridLayout(inner, 2, 12, 0, 20, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Text = "RANK_POINTS".Translate();
			label.Offset += new Vector2(5, 0);
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 21, out cell);
			this.multiplayerRank = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.multiplayerRank);

			Layout2D.GridLayout(inner, 2, 12, 0, 22, out cell);
			label = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Left, cell, 0.8f, VerticalAlignment.Bottom), 32, false);
			label.Offset += new Vector2(5, 0);
			label.Text = "VICTORIES_DEFEATS".Translate();
			this.addMesh(label);
			Layout2D.GridLayout(inner, 2, 12, 0, 23, out cell);
			this.multiplayerVictories = new TextBoxMesh(ExtendedGameTemplate.MenuFont, new TextBoxDrawProperties(HorizontalAlignment.Right, cell, 0.8f, VerticalAlignment.Bottom), 32, true);
			this.addMesh(this.multiplayerVictories);
		}
		#endregion

		#region Update
		/// <summary>
		/// Werte updaten
		/// </summary>
		protected override void DoUpdate()
		{
			// Each builder is cleared before it is written, because the same StringBuilder is
			// reused on every update and would otherwise pile up text frame after frame.
			this.playtime.StringBuilder.Length = 0;
			// Adding 999 before dividing by 1000 rounds a partial thousand up, so a Playtime of
			// 3,725,001 gives sec = 3726.
			int sec = (int)((stats.Playtime + 999) / 1000);
			// Integer division gives whole hours, and sec / 60 % 60 gives the minutes that remain;
			// 3726 becomes 1 hour and 62 % 60 = 2 minutes, written with leading zeros as "01H
			// 02M".
			this.playtime.StringBuilder.AppendNumber((float)(sec / 3600), 2, AppendNumberOptions.LeadingZeros);
			this.playtime.StringBuilder.Append('H');
			this.playtime.StringBuilder.Append(' ');
			this.playtime.StringBuilder.AppendNumber((float)(sec / 60 % 60), 2, AppendNumberOptions.LeadingZeros);
			this.playtime.StringBuilder.Append('M');

			// Both short-range fields are cleared before the lookup, so when no best score exists
			// they stay empty instead of showing stale values.
			this.bestShortRangeScore.StringBuilder.Length = 0;
			this.shortRangeRanking.StringBuilder.Length = 0;
			uint index;
			// BestShortRangeScore hands back the score entry and, through index, its position;
			// index is only read when the entry is not null.
			GameHighscore highscore = this.stats.BestShortRangeScore(out index);
			if (highscore != null)
			{
				this.bestShortRangeScore.StringBuilder.AppendNumber(highscore.Score, AppendNumberOptions.NumberGroup);
				// The zero-based index is shown one-based, so index 0 appears as rank 1, and the
				// same rank and builder are passed to OrdinalFor so its output follows the number.
				this.shortRangeRanking.StringBuilder.AppendNumber((long)(index + 1), AppendNumberOptions.NumberGroup);
				((int)(index + 1)).OrdinalFor(this.shortRangeRanking.StringBuilder, true);
			}

			this.bestLongRangeScore.StringBuilder.Length = 0;
			this.longRangeRanking.StringBuilder.Length = 0;
			// The long-range block repeats the short-range steps with its own two boxes, reusing
			// highscore and index.
			highscore = this.stats.BestLongRangeScore(out index);
			if (highscore != null)
			{
				this.bestLongRangeScore.StringBuilder.AppendNumber(highscore.Score, AppendNumberOptions.NumberGroup);
				this.longRangeRanking.StringBuilder.AppendNumber((long)(index + 1), AppendNumberOptions.NumberGroup);
				((int)(index + 1)).OrdinalFor(this.longRangeRanking.StringBuilder, true);
			}

			this.money.StringBuilder.Length = 0;
			// Money is written with NumberGroup, like the scores and rank points, while the
			// victory and defeat counts are appended without options.
			this.money.StringBuilder.AppendNumber(this.stats.Money, AppendNumberOptions.NumberGroup);

			this.accuracy.StringBuilder.Length = 0;
			// Accuracy is multiplied by 100 before formatting, so a stored 0.875 is written from
			// 87.5 and followed by '%'.
			this.accuracy.StringBuilder.AppendNumber(this.stats.Accuracy * 100, 2, AppendNumberOptions.None);
			this.accuracy.StringBuilder.Append('%');

			this.multiplayerRank.StringBuilder.Length = 0;
			this.multiplayerRank.StringBuilder.AppendNumber(this.stats.RankPoints, AppendNumberOptions.NumberGroup);

			this.multiplayerVictories.StringBuilder.Length = 0;
			// Victories and defeats share one box, written as the two counts separated by a slash.
			this.multiplayerVictories.StringBuilder.AppendNumber(this.stats.MPVictories);
			this.multiplayerVictories.StringBuilder.Append('/');
			this.multiplayerVictories.StringBuilder.AppendNumber(this.stats.MPDefeats);
			// The base update runs only after all value texts have been rewritten for this update.
			base.DoUpdate();
		}
		#endregion
	}
}
