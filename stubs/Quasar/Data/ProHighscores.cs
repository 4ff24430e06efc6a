// Stand-in for the engine's high-score table control: pages a period's board for the game's node to show; Up/Down (or LB/RB) page, LT/RT period, Left my best, Right challenge, B back.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GameUtils.Scores;
using Quasar.GameUtils.XBLIG.Scores;
using Quasar.Input;

namespace Quasar.GameUtils.Template.Controls
{
    public partial class ProHighscores<T>
    {
        private readonly XBLIGScoreManager<T> manager;
        private readonly List<T> board = new List<T>();
        private ScorePeriod period = ScorePeriod.All;
        private int page;

        public ProHighscores(XBLIGScoreManager<T> manager, Layout layout)
            : base(layout)
        {
            this.manager = manager;
            Refresh();
        }

        public override string ControlType
        {
            get { return "HighScores"; }
        }

        /// <summary>Rows in one page of the table.</summary>
        public int ScoresPerPage
        {
            get { return 10; }
        }

        public event Action<ProHighscores<T>, PlayerIndex> OnCancel;

        /// <summary>The period's name for the table's label.</summary>
        public string PeriodName
        {
            get { return period == ScorePeriod.All ? "All Time" : period.ToString(); }
        }

        /// <summary>The zero-based page shown.</summary>
        public int Page
        {
            get { return page; }
        }

        /// <summary>The entries of the page shown, best first.</summary>
        public List<T> PageEntries
        {
            get
            {
                int first = page * ScoresPerPage;
                return board.GetRange(first, Math.Min(ScoresPerPage, board.Count - first));
            }
        }

        public override void Update()
        {
            PlayerIndex player = PlayerIndex.One;
            Refresh();
            if (InputManager.MenuDownRepeat() || InputManager.MenuNextPageRepeat())
                page++;
            if (InputManager.MenuUpRepeat() || InputManager.MenuPrevPageRepeat())
                page--;
            if (InputManager.MenuGoToLast())
                SetPeriod(period == ScorePeriod.Daily ? ScorePeriod.All : period + 1);
            if (InputManager.MenuGoToFirst())
                SetPeriod(period == ScorePeriod.All ? ScorePeriod.Daily : period - 1);
            if (InputManager.MenuLeftRepeat())
                ShowBest(player);
            if (InputManager.MenuRightRepeat())
                manager.ScoreOrganizer.NotifyScores(player);
            ClampPage();
            if (InputManager.MenuCancel(ref player) && OnCancel != null)
                OnCancel(this, player);
        }

        /// <summary>Clicks do nothing; the table reads the menu input.</summary>
        public override bool CheckClick(ClickType clickType, Vector2 position)
        {
            return false;
        }

        private int PageCount
        {
            get { return Math.Max(1, (board.Count + ScoresPerPage - 1) / ScoresPerPage); }
        }

        private void SetPeriod(ScorePeriod newPeriod)
        {
            period = newPeriod;
            page = 0;
            Refresh();
        }

        /// <summary>Goes to the page holding the player's best entry, if there is one.</summary>
        private void ShowBest(PlayerIndex player)
        {
            string gamertag = Quasar.GameUtils.Player.Player.GetPlayerName(player);
            int index = board.FindIndex(e => e.CompareGamer(gamertag));
            if (index >= 0)
                page = index / ScoresPerPage;
        }

        private void Refresh()
        {
            manager.ScoreOrganizer.GetHighscores(board, default(SearchMode), PlayerIndex.One, period);
            ClampPage();
        }

        private void ClampPage()
        {
            page = Math.Max(0, Math.Min(page, PageCount - 1));
        }
    }
}
