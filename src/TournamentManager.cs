/*
 * Runs global tournaments against recorded opponents through the Talvirio API. The tournament name
 * comes from the user's current bet tier, and most public methods replace the machine name they
 * are given with that name. RequestTournament fetches a leaderboard, shuffles opponent identities
 * against opponent score recordings and stores the new Tournament on the user. GetPlayer and
 * UpdatePlayer register the user's tournament identity and fall back to CreatePlayerInner on a
 * 404. CompleteTournament submits stats and the score run before it asks for the next tournament.
 * Three shared fields stop overlapping requests: userRequested, tournamentsRequested and
 * turnsBeingSent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Talvirio.Api;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using Facebook.Unity;
using MiniJSON;
using UnityEngine;
using Assets.SlotMachineLogic;

public class TournamentManager
{
    public const int DEFAULT_DELAY = 30;
    /// <summary>
    /// Set while a player get, update or create is in flight; the handlers of those requests clear
    /// it, and GetPlayer and UpdatePlayer do nothing while it is set.
    /// </summary>
    protected bool userRequested;
    /// <summary>
    /// Pending leaderboard fetches by tournament name, each with the success callbacks to run when
    /// it returns; while a name is present, a new request joins the pending one instead of calling
    /// the API.
    /// </summary>
    protected Dictionary<string, List<Action<Tournament>>> tournamentsRequested = new Dictionary<string, List<Action<Tournament>>>();
    /// <summary>
    /// Tournament names whose score upload is in flight.
    /// </summary>
    protected HashSet<string> turnsBeingSent = new HashSet<string>();

    /// <summary>
    /// True once the user's TournamentPlayer is set, which the player handlers below do on success.
    /// </summary>
    public bool Ready
    {
        get 
        {
            return UserManager.Instance.User.TournamentCollection.UserPlayer != null;
        }
    }

    public bool InializingUser
    {
        get 
        {
            return userRequested;
        }
    }

    /// <summary>
    /// Maximum bet for each tier, multiplied by 100 when the user is in the BigHit tournament
    /// experiment. For example, "Global5000" gives 5000, or 500000 under BigHit, and unknown names
    /// fall back to the top tier.
    /// </summary>
    public static double GetCurrentTournamentMaxBet(string machineName)
	{
		int multiplier = 1;

		if (UserManager.Instance.GetExperiment("BigHit_Tournaments") == (int)UserManager.TournamentsScale.BigHit)
		{
			multiplier = 100;
		}

        switch (machineName)
        {
            case "Global100000":
                return 500000 * multiplier;
            case "Global5000":
                return 5000 * multiplier;
            case "Global500":
                return 500 * multiplier;
        }
        return 500000 * multiplier;
    }

    /// <summary>
    /// Picks the tier from the current bet using the same thresholds as GetCurrentTournamentMaxBet.
    /// A bet of 800 gives "Global5000" normally but "Global500" under BigHit, where the first
    /// threshold becomes 50000.
    /// </summary>
    public static string GenerateTournamentName()
    {		
		string machineName = string.Empty;
		double currentBet = UserManager.Instance.User.BetAmount;

		int multiplier = 1;

		if (UserManager.Instance.GetExperiment("BigHit_Tournaments") == (int)UserManager.TournamentsScale.BigHit)
		{
			multiplier = 100;
		}

		if (currentBet <= 500 * multiplier)
		{
			machineName = "500";
		}
		else if (currentBet <= 5000 * multiplier)
		{
			machineName = "5000";
		}
		else
		{
			machineName = "100000";
		}

		return "Global" + machineName;
    }

    /// <summary>
    /// The argument is replaced by the bet-derived name, so the result reflects the current bet
    /// tier, not the machine passed in.
    /// </summary>
    public bool IsTournamentInializing(string machineName)
    {
		machineName = TournamentManager.GenerateTournamentName();
        return tournamentsRequested.ContainsKey(machineName);
    }

    public bool IsTournamentRunning()
    {
        return UserManager.Instance.User.HasTournamentStarted(TournamentManager.GenerateTournamentName());
    }

    /// <summary>
    /// Fetches a leaderboard for the current tier and builds a Tournament that starts delay seconds
    /// after the response arrives. Calls for a tier that is already pending make no API call: they
    /// only append their success callback, and their error callback is not kept.
    /// </summary>
    public void RequestTournament(string machineName, int delay = 0, Action<Tournament> success = null, Action error = null)
    {
		machineName = TournamentManager.GenerateTournamentName();

        User user = UserManager.Instance.User;
        TournamentConfig tournamentConfig = GameConfig.Instance.GetTournamentConfigForMachine(machineName);
        // With no config for the tier, the method returns without invoking either callback.
        if (tournamentConfig == null || tournamentsRequested.ContainsKey(machineName))
        {
            if (tournamentsRequested.ContainsKey(machineName))
            {
                tournamentsRequested[machineName].Add(success);
            }
            return;
        }

        // The level is clamped to at least 1; it is stored as the level at tournament start and is
        // used later to look up bets for stats.
        int queryLevel = Math.Max(user.Level.LevelNum, 1);
        double maxBet = GetCurrentTournamentMaxBet(machineName);
        double idealTargetScore = (maxBet / queryLevel) * tournamentConfig.TargetScoreScalar;

        tournamentsRequested[machineName] = new List<Action<Tournament>> { success };
        TournamentPlayer player = user.TournamentCollection.UserPlayer;
        TalvirioHandler handler = new TalvirioHandler(
            response => 
            {
                var getTournament = response as GetTournamentLeaderboardResponse;
                if (getTournament == null)
                {
                    Debug.LogError("Unrecognized response to GetTournamentLeaderboard: " + response.GetType());
                    return;
                }

                // Measured when the response arrives, not when the request was made.
                var startTime = DateTime.UtcNow + TimeSpan.FromSeconds(delay);
                var tournament = new Tournament
                {
                    UserCurrentScore = 0d,
                    UserSpinCount = 0,
                    UserTotalBet = 0d,
					HasWonOneSpin = false,
                    UserRecording = new List<TournamentDataPoint>(),
                    Duration = TimeSpan.FromSeconds(GameConfig.Instance.GetTournamentConfigForMachine(machineName).Time),
                    StartTime = startTime,
					UserLevelAtTournamentStart = queryLevel,
					Opponents = this.ParseOpponents(getTournament.Opponents),
                    TotalRewardPool = getTournament.Pool,
                };
                // A null opponent list, which ParseOpponents returns only when the response had no
                // list, is treated as a failure and frees the tier for a new request.
                if (tournament.Opponents == null)
                {
                    tournamentsRequested.Remove(machineName);
                    if (error != null)
                    {
                        error();
                    }
                    return;
                }

                user.SetTournamentForMachine(machineName, tournament);
                if (!tournamentsRequested.ContainsKey(machineName))
                {
                    return;
                }
                
                // Each waiting caller receives the tournament as read back from the user, and the
                // entry is removed afterwards so the next request calls the API again.
                foreach (Action<Tournament> success2 in tournamentsRequested[machineName])
                {
                    if (success2 != null)
                    {
                        success2(user.GetTournamentForMachine(machineName));
                    }
                }
                tournamentsRequested.Remove(machineName);
            },
            e =>
            {
                // Both failure callbacks clear the pending entry so the tier can be requested
                // again, then report to this call's error callback only; success callbacks from
                // joined calls are not run.
                UnityEngine.Debug.LogWarning(e.ToString());
                if (tournamentsRequested.ContainsKey(machineName))
                {
                    tournamentsRequested.Remove(machineName);
                }

                if (error != null)
                {
                    error();
                }
            },
            e =>
            {
                UnityEngine.Debug.LogWarning(e.ToString());
                if (tournamentsRequested.ContainsKey(machineName))
                {
                    tournamentsRequested.Remove(machineName);
                }

                if (error != null)
                {
                    error();
                }
            });
        TalvirioCore.Api.GetTournamentLeaderboard(machineName, player.GameId, handler);
    }

    /// <summary>
    /// Entrants whose recording cannot be parsed are dropped before the shuffle.
    /// </summary>
    protected List<TournamentEntrant> ParseOpponents(List<TournamentRunResult> opponents)
    {
        if (opponents == null)
        {
            return null;
        }

        var opponentObjs = new List<TournamentEntrant>();
        foreach (var opponent in opponents)
        {
            TournamentEntrant opponentObj = ParseOpponent(opponent);
            if (opponentObj != null)
            {
                opponentObjs.Add(opponentObj);
            }
        }

        opponentObjs = this.MixPlayerAndScore(opponentObjs);

        return opponentObjs;
    }

    /// <summary>
    /// Builds a new list of the same length. In it, one entrant supplies the player identity and
    /// VIP points, and an independently chosen entrant supplies the recording and score, both drawn
    /// from the entrants not yet used, so each input entrant is used exactly once in each role.
    /// Players and recordings are deep-copied, so the result shares no objects with the input.
    /// </summary>
    protected List<TournamentEntrant> MixPlayerAndScore(List<TournamentEntrant> opponents)
    {
        var players = new List<TournamentEntrant>(opponents);
        var scores = new List<TournamentEntrant>(opponents);
        var newOpponents = new List<TournamentEntrant>();
        for (int i = 0; i < opponents.Count; i++)
        {
            var playerIndex = UnityEngine.Random.Range(0, players.Count - 1);
            TournamentEntrant player = players[playerIndex];
            players.RemoveAt(playerIndex);

            var scoreIndex = UnityEngine.Random.Range(0, scores.Count - 1);
            TournamentEntrant score = scores[scoreIndex];
            scores.RemoveAt(scoreIndex);

            var newEntrant = new TournamentEntrant
                                 {
                                     Player = player.Player.DeepCopy(),
									 Recording = score.Recording != null ? score.Recording.Select(d => d.DeepCopy()).ToList() : null,
                                     CurrentScore = score.CurrentScore,
                                     VIPPoints = player.VIPPoints,
                                 };
            newOpponents.Add(newEntrant);
        }

        return newOpponents;
    }

    protected TournamentEntrant ParseOpponent(TournamentRunResult opponent)
    {
        var opponentObj = new TournamentEntrant
                              {
                                  CurrentScore = 0,
                                  VIPPoints = opponent.VipPoints,
                                  Player = ParsePlayer(opponent.TournamentPlayerResult),
                                  Recording = ParseRecording(opponent.RunData),
                              };
        // An entrant with an unparseable recording is rejected; CurrentScore starts at 0 and is
        // carried into the mixed entrant.
        return opponentObj.Recording != null ? opponentObj : null;
    }

    /// <summary>
    /// Expects a JSON array of objects with time, start and end numbers, the same shape
    /// SubmitTournamentEntry uploads. For example, {"time":12,"start":100,"end":250} becomes a
    /// point at 12 seconds rising from 100 to 250. Input that is not an array yields null.
    /// </summary>
    private static List<TournamentDataPoint> ParseRecording(string recordingJson)
    {
        var recordingSerialized = Json.Deserialize(recordingJson) as List<object>;
        if (recordingSerialized == null)
        {
            return null;
        }

        var recording = new List<TournamentDataPoint>();
        foreach (object eventObj in recordingSerialized)
        {
            var eventSerialized = eventObj as Dictionary<string, object>;
            // One malformed element rejects the whole recording, not just that element.
            if (eventSerialized == null)
            {
                return null;
            }
            var time = TimeSpan.FromSeconds(Convert.ToSingle(eventSerialized["time"]));
            var start = Convert.ToSingle(eventSerialized["start"]);
            var end = Convert.ToSingle(eventSerialized["end"]);
            recording.Add(new TournamentDataPoint
            {
                Time = time,
                StartScore = start,
                EndScore = end,
            });
        }
        return recording;
    }

    private static TournamentPlayer ParsePlayer(TournamentPlayerResult playerResult)
    {
        var player = new TournamentPlayer
                         {
                             Name = playerResult.ScreenName,
                             FacebookId = playerResult.NetworkId != null ? playerResult.NetworkId : string.Empty,
                             GameId = playerResult.GameUserId,
                         };
        // A match with the local user's ID is only logged; the player is still returned and used.
        if (player.GameId == UserManager.Instance.User.UserID)
        {
            Debug.LogError("Filtering failed!!!");
        }
        return player;
    }

		/// <summary>
		/// Registers the user's current name with the tournament service. Facebook users get their
		/// first name and last initial, and other users get a generated name with an empty network
		/// id. The method returns at once while another player request is pending.
		/// </summary>
		public void UpdatePlayer()
		{
			bool test = UserManager.Instance.GetExperiment ("TournamentsV2") == (int)UserManager.TournamentsVersion.V2;

			if (this.userRequested)
			{
				return;
			}
			this.userRequested = true;

			User user = UserManager.Instance.User;
			if (user.IsFBUser || FB.IsLoggedIn)
			{
				// A Facebook user who is not logged in is skipped, and the flag is cleared so that
				// a later call can retry.
				if (!FB.IsLoggedIn)
				{
					this.userRequested = false;
					return;
				}
				GetFacebookUserName(
					(name) =>
					{
						UpdatePlayerInner(name, AccessToken.CurrentAccessToken.UserId, user);
					}
				);
			}
			else
			{
				string name = NameGenerator.GenerateName();
				UpdatePlayerInner(name, string.Empty, user);
			}
		}

		/// <summary>
		/// Updates the existing tournament player, and on success stores it locally. A 404 means no
		/// player exists yet, so the flag stays set while creation takes over; other failures clear
		/// it.
		/// </summary>
		private void UpdatePlayerInner(string screenName, string fbId, User user)
		{
		TournamentPlayer player = new TournamentPlayer {
				Name = screenName,
				FacebookId = fbId,
				GameId = user.UserID,
			};
			var request = new UpdateTournamentPlayerRequest
							  {
								  TournamentPlayer = new TournamentPlayerParams
														 {
															 ScreenName = player.Name,
															 NetworkId = player.FacebookId,
															 GameUserId = player.GameId,
														 },
							  };
			var handler = new TalvirioHandler(
				response =>
				{
					user.TournamentCollection.UserPlayer = player;
					userRequested = false;
				},
				error =>
				{
					if (error.Code == 404)
					{
						CreatePlayerInner(screenName, fbId, user);
					}
					else
					{
						userRequested = false;
					}
				},
				error =>
				{
					this.userRequested = false;
				}

				);

			TalvirioCore.Api.UpdateTournamentPlayer(request, handler);
    }
    
    /// <summary>
    /// Loads the user's tournament player from the service. On a 404 one is created, named from
    /// Facebook when the user is a logged-in Facebook user and generated otherwise. Other failures
    /// and unrecognized responses only clear the flag.
    /// </summary>
    public void GetPlayer()
    {
			bool test = UserManager.Instance.GetExperiment ("TournamentsV2") == (int)UserManager.TournamentsVersion.V2;

        if (userRequested)
        {
            return;   
        }
        userRequested = true;

        User user = UserManager.Instance.User;
        TalvirioHandler handler = new TalvirioHandler(
            response =>
            {
                var playerResponse = response as GetTournamentPlayerResponse;
                if (playerResponse == null)
                {
                    Debug.LogError("Unrecognized response to GetTournamentLeaderboard: " + response.GetType());
                    userRequested = false;
                    return;
                }

                var player = playerResponse.TournamentPlayer;
                // A missing network id is stored as an empty string, which SubmitTournamentEntry
                // treats as a player without Facebook.
                user.TournamentCollection.UserPlayer = new TournamentPlayer
                                                           {
                                                               Name = player.ScreenName,
                                                               FacebookId = player.NetworkId != null ? player.NetworkId : string.Empty,
                                                               GameId = player.GameUserId,
                                                           };
                userRequested = false;
            },
            error =>
            {
                if (error.Code != 404)
                {
                    userRequested = false;
                    return;
                }
                if (user.IsFBUser && FB.IsLoggedIn)
                {
                    GetFacebookUserName(
                        (name) =>
                        {
                            string fbId = AccessToken.CurrentAccessToken.UserId;
                            CreatePlayerInner(name, fbId, user); 
                        }
                    );
                }
                else
                {
                    var name = NameGenerator.GenerateName();
                    CreatePlayerInner(name, string.Empty, user);
                }
            },
            error =>
            {
                userRequested = false;
            }
						);
			TalvirioCore.Api.GetTournamentPlayer(user.UserID, handler);
    }
    
	/// <summary>
	/// Creates the player record. The local player is stored only after the service accepts it, and
	/// the flag is cleared on each outcome.
	/// </summary>
	private void CreatePlayerInner(string screenName, string fbId, User user)
	{
		TournamentPlayer player = new TournamentPlayer {
			Name = screenName,
			FacebookId = fbId,
			GameId = user.UserID,
		};
		
		var request = new CreateTournamentPlayerRequest
		{
			TournamentPlayer = new TournamentPlayerParams
			{
				ScreenName = player.Name,
				NetworkId = player.FacebookId,
				GameUserId = player.GameId,
			},
		};
		
		var handler = new TalvirioHandler(
			response =>
			{
				user.TournamentCollection.UserPlayer = player;
				userRequested = false;
			},
			error =>
			{
				userRequested = false;
			},
			error =>
			{
				userRequested = false;
			}
			);
		
		TalvirioCore.Api.CreateTournamentPlayer(request, handler);
	}

    /// <summary>
    /// Builds a display name as the first name, a space, the last initial and a period, so "Max"
    /// and "Power" give "Max P.". Missing parts are replaced by generated ones, and a request error
    /// or an empty result gives a fully generated name. When not logged in, onSuccess is never
    /// called.
    /// </summary>
    public void GetFacebookUserName(Action<string> onSuccess)
    {
        if (FB.IsLoggedIn)
        {
            FB.API("me?fields=first_name,last_name", HttpMethod.GET, (result) =>
            {
                if (String.IsNullOrEmpty(result.Error))
                {
                    var resultDict = result.ResultDictionary;
                    if (resultDict == null)
                    {
                        onSuccess(NameGenerator.GenerateName());
                    }
                    else
                    {
                        string first = resultDict["first_name"] as string;
                        string last = resultDict["last_name"] as string;

                        last = String.IsNullOrEmpty(last) ? NameGenerator.GenerateLast() : last.Substring(0, 1);
                        if (String.IsNullOrEmpty(first))
                        {
                            first = NameGenerator.GenerateFirst();
                        }
                        onSuccess(first + " " + last + ".");
                    }
                }
                else
                {
                    onSuccess(NameGenerator.GenerateName());
                }
            });
        }
    }

    /// <summary>
    /// Ends the user's tournament on a machine. It submits results only when the user has won at
    /// least one spin and has a positive score, then requests the next tournament unless one is
    /// pending, and finally clears the stored tournament.
    /// </summary>
    public void CompleteTournament(string machineName, int delay = 0, Action<Tournament> callback = null)
    {
        User user = UserManager.Instance.User;
        if (user == null)
        {
            return;
        }

        Tournament tournament = user.GetTournamentForMachine(machineName);

        if (tournament == null)
        {
            return;
        }

		if (tournament.HasWonOneSpin && tournament.UserCurrentScore > 0)
		{
	        // Submission reads the stored tournament, so it has to happen before
	        // ClearTournamentForMachine below.
	        user.CompleteTurn(machineName);
	        TournamentManager.SubmitTournamentStats(machineName, user);
	        SubmitTournamentEntry(machineName);
		}

        if (!this.IsTournamentInializing(machineName))
        {
            RequestTournament(machineName, delay, callback);
        }
        user.ClearTournamentForMachine(machineName);
    }

    /// <summary>
    /// Logs a tournament event built from the stored tournament, and returns without logging if the
    /// user, config, stats service, tournament or bet list is missing.
    /// </summary>
    public static void SubmitTournamentStats(string machineName, User user)
    {
        if (user == null || GameConfig.Instance == null || StatsManager.Instance == null)
        {
            return;
        }

        Tournament currentTournament = user.GetTournamentForMachine(machineName);
        if (currentTournament == null)
        {
            return;
        }

        int place = user.GetPlaceInTournament(machineName);

        double totalBet = currentTournament.UserTotalBet;

		int level = currentTournament.UserLevelAtTournamentStart;

		// Bets are looked up for the level at tournament start, and the last bet in that list is
		// logged as the maximum.
		var betsAtLevel = ConfigManager.Instance.GetBetsForLevel(level);
		
		if (betsAtLevel == null || betsAtLevel.Last() == null)
		{
			return;
		}
		
		double maxBetAtLevel = betsAtLevel.Last().BetAmount;
        int spins = currentTournament.UserSpinCount;
        double totalWins = currentTournament.UserCurrentScore;

        // Opponents with a non-empty game id are counted as real players.
        int realPlayers = currentTournament.Opponents.Count(entrant => !String.IsNullOrEmpty(entrant.Player.GameId));
        int tournamentCount = user.TournamentCollection.TournamentsPlayed;

        StatsManager.Instance.LogEvent("tournament",
                                       new Dictionary<string, object>
                                           {
                                               {"place", place + 1},
                                               {"total_bet", totalBet},
                                               {"max_bet_at_level", maxBetAtLevel},
                                               {"spins", spins},
                                               {"machine", machineName},
                                               {"total_credits_won", totalWins},
                                               {"pool_size", currentTournament.TotalRewardPool},
                                               {"real_players", realPlayers},
                                               {"tournament_count", tournamentCount},
                                           });
    }

    /// <summary>
    /// Uploads the user's score run for the current tier. It is skipped when an upload for that
    /// tier is in flight, when the player has no Facebook id, under the Multipliers variant of
    /// BetMultiplierUI, when no tournament is stored, or when the recording is empty.
    /// </summary>
    public void SubmitTournamentEntry(string machineName)
    {
		machineName = TournamentManager.GenerateTournamentName();

        if (UserManager.Instance == null || UserManager.Instance.User == null)
        {
            return;
        }
        User user = UserManager.Instance.User;

        if (turnsBeingSent.Contains(machineName))
        {
            return;
        }

        TournamentPlayer player = user.TournamentCollection.UserPlayer;
        if (String.IsNullOrEmpty(player.FacebookId))
        {
            return;
        }

		var multiplierScale = UserManager.Instance.GetExperiment("BetMultiplierUI");
		if (multiplierScale == (int)UserManager.MultiplierUIScale.Multipliers)
        {
            return;
        }

        Tournament entry = user.GetTournamentForMachine(machineName);
        if (entry == null)
        {
            return;
        }
        
        // Marked before the request so that overlapping calls return early; each handler outcome,
        // and the empty-recording exit, removes the mark.
        turnsBeingSent.Add(machineName);
        
        // Each point is sent as whole numbers, with time truncated to seconds and scores rounded
        // up: 12.9 seconds with scores 10.2 to 30.0 becomes time 12, start 11, end 30.
        var runData = entry.UserRecording
            .Select(tournamentDataPoint => new Dictionary<string, object>
                                               {
                                                   { "time", (int) tournamentDataPoint.Time.TotalSeconds },
                                                   { "start", (int) Math.Ceiling(tournamentDataPoint.StartScore) },
                                                   { "end", (int) Math.Ceiling(tournamentDataPoint.EndScore) }
                                               })
                .ToList();

        if (runData.Count == 0)
        {
            turnsBeingSent.Remove(machineName);
            return;
        }

        var request = new UpdateTournamentScoreRequest
		                  {
			                  TournamentPlayer = new TournamentPlayerParams
				                                         {
					                                         ScreenName = player.Name,
					                                         NetworkId = player.FacebookId,
					                                         GameUserId = player.GameId,
				                                         },
							  Level = user.Level.LevelNum,
							  FinalScore = entry.UserCurrentScore,
							  FinalSpend = entry.UserTotalBet,
							  FinalSpins = entry.UserSpinCount,
							  RunData = Json.Serialize(runData),
							  VipPoints = user.GetVIPPoints()
		                  };
        var handler = new TalvirioHandler(
            response =>
            {
                turnsBeingSent.Remove(machineName);
            },
            error =>
            {
                turnsBeingSent.Remove(machineName);
            },
            error =>
            {
                turnsBeingSent.Remove(machineName);
            }
            );
		TalvirioCore.Api.UpdateTournamentScore(machineName, request, handler);
    }
}
