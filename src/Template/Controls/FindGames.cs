/*
 * Runs a session search on the first Update and then on each Start press, keeping the results in
 * sessions with state telling whether any were found. While results are listed, Update moves the
 * selection, keeps the visible page of MAX_LOBBIES entries around it and joins on the interact
 * button. Search and Join raise the events the screen listens to after each change. GetEntries
 * copies the visible page out of sessions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.GameUtils.Logic.Mode;
using Quasar.GameUtils.Network;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.Input;
using FiringRange2.Logic.Mode.Arcade;

namespace FiringRange2.Template.Controls {
  /// <summary>
  /// Searches for sessions when shown and lists them MAX_LOBBIES at a time. Up/Down move the
  /// selection, A joins the selected session (a failed join sets ErrorJoining, which the list
  /// shows), Start searches again and B cancels.
  /// </summary>
  internal class FindGames : InteractiveControl {
    public const string Type = "FindGames";

    /// <summary>
    /// Page size used both by GetEntries and by the page-following step in Update.
    /// </summary>
    public const int MAX_LOBBIES = 8;

    public enum FindGamesState { Finding, Found, NotFound, Joining, Joined, ErrorJoining }

    // PROPERTIES ----------------------------
    public override string ControlType { get { return Type; } }

    private FindGamesState state = FindGamesState.Finding;
    public FindGamesState State { get { return state; } }

    // CONSTRUCTOR ---------------------------
    public FindGames(Layout layout)
      : base(layout) {
      data = GameManager.PersistentData as ArcadePersistentGameData;
    }

    #region Controls indexing
    private ArcadePersistentGameData data;
    private bool searched = false;
    private List<IAvailableSession> sessions = new List<IAvailableSession>();
    /// <summary>
    /// Reused by every GetEntries call, so a list returned earlier changes when GetEntries is
    /// called again.
    /// </summary>
    private List<IAvailableSession> entries = new List<IAvailableSession>(MAX_LOBBIES);
    private int baseIndex = 0, selectedIndex = 0;

    public int BaseIndex { get { return baseIndex; } }
    public int SelectedIndex { get { return selectedIndex; } }

    /// <summary>
    /// With 11 sessions and baseIndex 8 the loop stops at Count and returns sessions 8 to 10, three
    /// entries.
    /// </summary>
    public List<IAvailableSession> GetEntries() {
      entries.Clear();

      for(int i = baseIndex; i < sessions.Count && i < baseIndex + MAX_LOBBIES; i++) {
        entries.Add(sessions[i]);
      }

      return entries;
    }

    private void Search() {
      state = FindGamesState.Finding;
      sessions.Clear();
      // Reset before the new results arrive so the selection never points past a shorter list.
      baseIndex = selectedIndex = 0;

      // A null result is treated like an empty one and ends in NotFound.
      IAvailableSessionCollection found = data.Multiplayer.FindGames();
      if(found != null) {
        sessions.AddRange(found.Sessions);
      }

      state = sessions.Count > 0 ? FindGamesState.Found : FindGamesState.NotFound;

      if(OnNewResults != null) {
        OnNewResults(this);
      }
    }

    private void Join() {
      // Join is reached only in the Found state, where sessions is not empty and selectedIndex is
      // clamped to 0..Count-1.
      IAvailableSession selected = sessions[selectedIndex];
      SessionJoinError error;

      // Set before OnSelected so its handlers already see Joining.
      state = FindGamesState.Joining;

      if(OnSelected != null) {
        OnSelected(selected);
      }

      if(data.Multiplayer.TryJoin(selected, out error)) {
        state = FindGamesState.Joined;

        if(OnJoined != null) {
          OnJoined(this);
        }
      } else {
        // Leaving Found stops the Up/Down and join input until Start runs a new search.
        state = FindGamesState.ErrorJoining;
      }
    }

    public override void Update() {
      PlayerIndex player = PlayerIndex.One;

      // The first search runs when the control is first updated, that is when it is shown.
      if(!searched) {
        searched = true;
        Search();
        // The first update only searches; input is read from the next update on.
        return;
      }

      if(state == FindGamesState.Found) {
        int lastSelected = selectedIndex;

        if(InputManager.MenuDownRepeat()) {
          // Down is applied before Up, so with 3 sessions, index 2 and both pressed, Down keeps 2
          // and Up gives 1.
          selectedIndex = Math.Min(sessions.Count - 1, selectedIndex + 1);
        }
        if(InputManager.MenuUpRepeat()) {
          selectedIndex = Math.Max(0, selectedIndex - 1);
        }

        // The page follows the selection.
        if(selectedIndex < baseIndex) {
          // With MAX_LOBBIES 8 and baseIndex 0, moving from 7 to 8 fails 8 < 0+8, so baseIndex
          // becomes 8-8+1 = 1 and the page shows 1 to 8.
          baseIndex = selectedIndex;
        } else if(selectedIndex >= baseIndex + MAX_LOBBIES) {
          baseIndex = selectedIndex - MAX_LOBBIES + 1;
        }

        // Pressing at either end leaves the index unchanged, so no OnMove is raised.
        if(selectedIndex != lastSelected && OnMove != null) {
          OnMove(this);
        }

        if(InputManager.MenuInteract(ref player)) {
          Join();
          return;
        }
      }

      // Start is read for the setup's player index, not the local player variable; it is ignored
      // while joining or joined.
      if(state != FindGamesState.Joining && state != FindGamesState.Joined && InputManager.MenuStart(data.Setup.PlayerIndex)) {
        Search();
        return;
      }

      // check for cancel
      if(InputManager.MenuCancel(ref player)) {
        if(OnCancel != null) {
          OnCancel(this, player);
        }
      }
    }
    #endregion

    // GUI EVENTS -----------------------------
    public override bool CheckClick(ClickType type, Vector2 position) {
      // Clicks are ignored. Selection happens only through the menu input polled in Update.
      return false;
    }

    // EVENTS ---------------------------------
    public event Action<FindGames, PlayerIndex> OnCancel;
    public event Action<FindGames> OnMove;
    public event Action<FindGames> OnNewResults;
    public event Action<IAvailableSession> OnSelected;
    public event Action<FindGames> OnJoined;
  }
}
