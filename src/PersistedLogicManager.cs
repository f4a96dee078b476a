/*
 * Keeps one object alive across scene loads to run session-level game logic: it announces
 * progressive jackpots won on the open machine, settles tournaments, grants incentive rewards on
 * start and on resume, and drives the ambient and loading music. The machine filter set through
 * SetMachineFilter is shared state. It decides IsInMachine, which jackpot resets are shown as
 * toasts and which tournament is left unsettled. Jackpot toasts run only between
 * StartJackpotResetLogic and SuspendJackpotResetLogic, and tournament and challenge updates wait
 * until the tournament manager reports Ready.
 */
using System.Collections.Generic;
using Assets.SlotMachineLogic;
using Engine;
using RTTournaments;
using Facebook.Unity;
using UnityEngine;
using Talvirio.Api;
using System.Collections;
using Talvirio;
using System.Linq;
using UnityEngine.Networking;

public class PersistedLogicManager : MonoBehaviour
{
    public static PersistedLogicManager Instance { get; private set; }
	
	public Texture2D profilePicYou;
	public Texture2D profilePicLoading;

	public TournamentManager TournamentManager { get; private set; }

	public UILogic UI;
	private bool RunJackpotResetLogic = false;
    /// <summary>
    /// Holds the name of the open machine; null or empty means none, so IsInMachine is false and
    /// FixedUpdate shows no jackpot toasts.
    /// </summary>
    private string Filter;
	
	public AudioSource AmbientMusicSource;
	public AudioSource MachineLoadingMusicSource;
	private const string MACHINE_LOADING_AUDIO_PATH = "Audio/MachineLoadingMusic_uc";
	
    public bool IsInMachine
    {
        get
        {
            return !string.IsNullOrEmpty(Filter);
        }
    }

	void Awake()
	{
		// allow the Logic object to persist while the scene changes
		DontDestroyOnLoad(gameObject);
		
		Instance = this;

		TournamentManager = new TournamentManager();
	}

	void Start()
	{
        CheckIncentives();
        CheckForCompletedTournamentsWhereRewardsWereNotAccepted();
		
		if(AmbientMusicSource != null)
		{
			AmbientMusicSource.Play();
		}
    }
	
	void RecordTournamentRunIfComplete()
	{
		User user = UserManager.Instance.User;

		// Expires tournaments here only while the experiment flag is off; with it on, this method
		// does nothing.
		bool isExperimentTenguActive = UserManager.Instance.GetExperiment("TournamentsV2") == 1;
		
		if (!isExperimentTenguActive)
		{
			// Iterates a copied list of keys, so the loop is not disturbed if completing a
			// tournament changes the collection.
			List<string> deadTournaments = user.TournamentCollection.Tournaments.Keys.ToList();
			foreach (string tournamentId in deadTournaments)
			{
				if (user.HasTournamantExpired(tournamentId))
				{
					TournamentManager.CompleteTournament(tournamentId);
				}
			}
		}
	}
    
	public void StartJackpotResetLogic()
	{
		// Stays off when no progressive jackpot is configured, so FixedUpdate never asks for
		// counter resets.
		if(GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
		{
			RunJackpotResetLogic = true;
		}
	}

	public void SuspendJackpotResetLogic()
	{
		RunJackpotResetLogic = false;
	}

	void FixedUpdate()
    {
        User user = UserManager.Instance.User;
        if (RunJackpotResetLogic)
        {
            // Runs on every physics step while enabled; only entries whose machine matches Filter
            // and whose value is nonzero produce a toast.
            List<User.ResetEntry> jackpotsDone = user.InitJackpotCounters();

            if (!string.IsNullOrEmpty(Filter))
            {
                foreach (User.ResetEntry jackpotWon in jackpotsDone)
                {
                    if (jackpotWon.MachineName == Filter)
                    {
                        if (jackpotWon.JackpotValue != 0)
                        {
                            string name = string.Empty;
                            // An unlisted jackpot name leaves name empty, so the toast still shows
                            // but without a jackpot label. A value of 1234567 is formatted by
                            // {0:n0} as 1,234,567 in a culture that uses commas.
                            switch (jackpotWon.JackpotName)
                            {
                                case "MiniJackpot":
                                    name = "Mini Jackpot";
                                    break;

                                case "MajorJackpot":
                                    name = "Major Jackpot";
                                    break;

                                case "GrandJackpot":
                                    name = "Grand Jackpot";
                                    break;
                            }
                            
                            UI.ShowProgressiveToaster(new ToasterConfig()
                            {
                                Title = NameGenerator.GenerateName() + " just won the " + name + ": " + string.Format("{0:n0}", jackpotWon.JackpotValue) + "!"
                            });
                        }
                    }
                }
            }
        }

		bool isExperimentTenguActive = UserManager.Instance.GetExperiment("TournamentsV2") == 1;

		// Until the tournament manager is Ready the method returns here, so challenge updates are
		// skipped as well.
		if (TournamentManager.Ready)
		{			
			RecordTournamentRunIfComplete();
		}
		else
		{
			return;
        }

        ChallengeManager.Instance.OnUpdate();
	}

	void CheckForCompletedTournamentsWhereRewardsWereNotAccepted()
	{
		User user = UserManager.Instance.User;
		// Runs before the experiment check, so tournaments are updated even when the rest of the
		// method exits early.
		List<string> tournamentIDs = user.UpdateTournaments ();


        bool isExperimentTenguActive = UserManager.Instance.GetExperiment("TournamentsV2") == 1;

        if (!isExperimentTenguActive)
        {
            return;
        }

		if(RTTournamentManager.Instance.CanShow(UserManager.Instance))
		{
			return;
		}


        foreach (string machineName in tournamentIDs)
		{
			// The tournament of the machine currently open is left running.
			if(machineName == Filter)
				continue;
			
			Tournament tournament = user.GetTournamentForMachine(machineName);
			
			if(tournament == null || !tournament.HasWonOneSpin)
			{
				continue;
            }

			// With tournaments disabled no reward is granted, but the tournament is still
			// completed below.
			if (!UserManager.Instance.User.TournamentsDisabled)
			{
				int place = user.GetPlaceInTournament(machineName);
				double payout = user.GrantTournamentReward(machineName);

				// Only place values below 3 get a results dialog; other places are paid without
				// one.
				if (place < 3)
				{ 
					UILogic ui = (UILogic)FindObjectOfType (typeof(UILogic));
					TournamentResultsDialog results = ui.DialogManager.CreateDialog<TournamentResultsDialog>("TournamentResults");
					results.Init (place, payout);
					ui.DialogManager.Queue (results);
				}
			}

			TournamentManager.CompleteTournament(machineName);
		}
	}

	public void SetMachineFilter(string filter)
	{
		Filter = filter;
	}
    
    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing ends the stats session. Resuming starts a new one, refreshes the network config
        // and checks incentives again, so rewards become available on return.
        if (pauseStatus)
        {
            StatsManager.Instance.SessionEnd();
        }
        else
        {
            IncentiveManager.Instance.CheckAppLink();
            StatsManager.Instance.SessionStart();

			Debug.Log ("NOTIF ID: " + ELANManager.GetNotifID ());
			ELANManager.ClearNotifID ();

			//Reload the Network Config On Resume
			Talvirio.RocketNetwork.Refresh();
			Talvirio.NetworkConfig.ReloadConfig();
			CheckIncentives();
        }
        
		//Report App State To Singular
		Singular.Instance.OnApplicationPause(pauseStatus);
    }

    void OnApplicationQuit()
    {
        // Clear the saved lobby position.
		User user = UserManager.Instance.User;
		// Clears the saved lobby position so the next launch does not restore it.
		user.LastLobbyPosition = 0.0f;
		user.LobbyPositionSaved = false;

		//End the current session.
		StatsManager.Instance.SessionEnd();
    }
	
	// Checks all the incentives and gives the user the rewards
	// Use this when the user comes back from their session
	// or after they finish their first login
	public void CheckIncentives()
	{
		IncentiveManager.Instance.CheckCleanIncentives();
		List<Incentive> activeIncentives = IncentiveManager.Instance.CollectRewards();
		IncentiveManager.Instance.RefreshIncentives();

		bool hasCredits = false;

		// Stops at the first incentive that has a resource named Credits. The inner break only
		// leaves the resource loop, so the outer check breaks as well.
		foreach (Incentive inc in activeIncentives)
		{
			if (inc.Reward != null && inc.Reward.Count > 0)
			{
				foreach (Resource res in inc.Reward)
				{
					if (res.Name == "Credits")
					{
						hasCredits = true;
						break;
					}
				}

				if (hasCredits)
				{
					break;
				}
			}
		}

		if (hasCredits)
		{
			StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
		}

		bool creditsWereAwarded = hasCredits;

		if (creditsWereAwarded)
		{
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0.0f, -1.0f);
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip, 1.0f, 0.0f, -1.0f);
		}

		// Saves and clears notifications even when nothing was collected.
		UserManager.Instance.Save (true);
		Notif.ClearAllNotifs();
	}
	
	public void PlayMachineLoadingMusic(string machineName)
	{
		if(MachineLoadingMusicSource != null)
		{
			// Prefixes the machine name with no separator: for "Gems" the path is
			// "GemsAudio/MachineLoadingMusic_uc". If neither that clip nor the generic one loads,
			// the source keeps its previous clip and nothing plays.
			AudioClip clip = Resources.Load<AudioClip>(machineName + MACHINE_LOADING_AUDIO_PATH);
			if(clip == null)
			{
				clip = Resources.Load<AudioClip>(MACHINE_LOADING_AUDIO_PATH);
			}
			
			if(clip != null)
			{
				MachineLoadingMusicSource.clip = clip;
				MachineLoadingMusicSource.outputAudioMixerGroup = SlotsAudioManager.Instance.GetMixerGroup("Loading");
				MachineLoadingMusicSource.Play();
			}
		}
	}
	
	public void SetLoadingMusicOutputGroup()
	{
		MachineLoadingMusicSource.outputAudioMixerGroup = SlotsAudioManager.Instance.GetMixerGroup("Loading");
	}
	
	public void SetAmbienceMusicOutputGroup()
	{
		AmbientMusicSource.outputAudioMixerGroup = SlotsAudioManager.Instance.GetMixerGroup("Ambience");
	}
}
