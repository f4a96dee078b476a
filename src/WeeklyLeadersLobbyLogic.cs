/*
 * Shows a weekly leaderboard button in the lobby with the player's rank and a countdown. Start
 * hides the button. When the RTTournamentsMaster experiment is on and the manager allows it, Start
 * hooks the click and leaderboard events, then connects, or requests the leaderboard directly if
 * already connected. The button reappears only when RTDataReceived gets a current board. Update
 * ticks the timer while it is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RTTournaments;

public class WeeklyLeadersLobbyLogic : MonoBehaviour {
  public tk2dUIItem      WeeklyLeadersButton = null;
  public tk2dTextMesh    WeeklyLeadersRank   = null;
  public CountdownTimer  WeeklyLeadersTimer  = null;

	// Use this for initialization
	void Start () {
    if ( WeeklyLeadersButton != null && WeeklyLeadersButton.gameObject != null )
    {
      WeeklyLeadersButton.gameObject.SetActive(false);

      if ( UserManager.Instance.GetExperiment("RTTournamentsMaster") > 0 && RTTournamentManager.Instance.CanShowWeeklyLeaders( UserManager.Instance ) ) {
        WeeklyLeadersButton.OnClick += this.OnWeeklyLeadersButtonClick;
        // Each new tournaments event makes the manager request the weekly leaderboard again.
        RTTournamentManager.Instance.OnNewTournaments += RTTournamentManager.Instance.RequestWeeklyLeaderboard;
        RTTournamentManager.Instance.OnWeeklyLeaderboardReceived += RTDataReceived;
        // Requests at once only when already connected; otherwise this call only connects.
        if ( !RTTournamentManager.Instance.IsConnected ) {
          RTTournamentManager.Instance.Connect();
        } else {
          RTTournamentManager.Instance.RequestWeeklyLeaderboard();
        }
        
        StatsManager.Instance.LogEvent("weeklyleaderRequest", new Dictionary<string, object>
        {
          { "source", "lobby" }
        }, false, 0, false, 0 );
      }
    }
	}
  
  void RTDataReceived( WeeklyLeaderboardData data ) {
    if ( data.Current != null && WeeklyLeadersButton != null && WeeklyLeadersButton.gameObject != null )
    {
      WeeklyLeadersButton.gameObject.SetActive(true);
      
      if ( WeeklyLeadersRank != null )
      {
        // A rank of -1 shows dashes; other ranks are 0-based, so rank 0 shows 1 and rank 1233
        // shows 1,234.
        if ( data.Current.PlayerRank == -1 )
        {
          WeeklyLeadersRank.text = "---";
        }
        else
        {
          WeeklyLeadersRank.text = string.Format("{0:n0}", ( data.Current.PlayerRank + 1 ) );
        }
        
      }
      
      if (WeeklyLeadersTimer != null)
      {
        // The countdown to StopTime runs only once the tournament has started; a future start
        // shows dashes instead.
        if ( data.Current.StartTime < System.DateTime.UtcNow )
        {
          WeeklyLeadersTimer.SetEnd( data.Current.StopTime );
        }
        else
        {
          WeeklyLeadersTimer.Text.text = "---";
        }
      }
    }
  }
  
  void OnDestroy() {
    // Uses the same condition as Start to decide whether to remove the handlers.
    if ( WeeklyLeadersButton != null && WeeklyLeadersButton.gameObject != null && UserManager.Instance.GetExperiment("RTTournamentsMaster") > 0 && RTTournamentManager.Instance.CanShowWeeklyLeaders( UserManager.Instance ) ) {
      RTTournamentManager.Instance.OnNewTournaments -= RTTournamentManager.Instance.RequestWeeklyLeaderboard;
      RTTournamentManager.Instance.OnWeeklyLeaderboardReceived -= RTDataReceived;
    }
  }
  
  void Update() {
    if ( WeeklyLeadersTimer != null && WeeklyLeadersTimer.gameObject != null && WeeklyLeadersTimer.gameObject.activeSelf ) {
      WeeklyLeadersTimer.UpdateTimer();
    }
  }
  
  void OnWeeklyLeadersButtonClick() {
    UILogic uiLogic = FindObjectOfType<UILogic>();
    // A click queues a waiting dialog and logs the request with source button; the request in
    // Start logs source lobby.
    RequestingLeadersDialog requestingDialog = uiLogic.DialogManager.CreateDialog<RequestingLeadersDialog> ("RequestingLeadersDialog", "DialogPrefabs/");
    if (requestingDialog != null) {
      requestingDialog.Init ();
      uiLogic.DialogManager.Queue (requestingDialog);
      
      StatsManager.Instance.LogEvent("weeklyleaderRequest", new Dictionary<string, object>
      {
        { "source", "button" }
      }, false, 0, false, 0 );
    }
  }
}
