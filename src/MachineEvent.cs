/*
 * Tracks one machine event for a user. It is built from metadata and a config dictionary, and its
 * parsed conditions decide whether it is active. The round start date and the running bet totals
 * for the round live in the user's Strings store, under keys derived from the event and resource
 * names. StartRound, CheckRound and EndRound hand the trigger logic to the metadata, and
 * OnBonusGameComplete ends a round and starts another while the conditions still hold. The class
 * also rolls resource drops per bet, picks sounds and loads the bonus-game prefabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Engine;

using UnityEngine;

public class MachineEvent
{
    // read
    public string Name { get; private set; }
    public List<Condition> Conditions { get; private set; }
    public MachineEventMetadata Metadata { get; private set; }
    /// <summary>
    /// The event name, the metadata resource name and the identifier together form the key. The bet
    /// keys are built on it, so changing any part stops earlier stored totals from being found.
    /// </summary>
    public string ResourceName { get { return Name + "_" + Metadata.ResourceName + "_" + Metadata.Identifier(); } }
    /// <summary>
    /// The user's count of this resource, rounded down. It is zero when no user is set.
    /// </summary>
    public int ResourceCount { get { return User != null ? (int)Math.Floor(User.GetResource(ResourceName).Count) : 0; } }
    private User User;
    // write
    public double AverageBet;
    private int AttemptedBetsCount;

    public MachineEvent(User user, MachineEventMetadata metadata, Dictionary<string, object> config)
    {
        User = user;
        Metadata = metadata;
        Parse(config);
    }
    /// <summary>
    /// Replaces the user whose store every later call reads and writes.
    /// </summary>
    public void Init(User user)
    {
        User = user;
    }
    public bool IsActive()
    {
        return Condition.AreConditionsValid(Conditions);
    }
    public bool IsValidBet(double bet)
    {
        return bet >= Metadata.MinBet;
    }
    /// <summary>
    /// Bets below MinBet are ignored. The totals are kept as strings and updated in place. For
    /// example, a stored 300 over 2 bets plus a new bet of 150 becomes 450 over 3, and AverageBet
    /// becomes 150.
    /// </summary>
    public void AttemptBet(double bet)
    {
        if (IsValidBet(bet) == false)
        {
            return;
        }

        double totalBetAmount = 0;
        int totalBetCount = 0;

        string betKey = GetBetKey();
        if (User.Strings.ContainsKey(betKey) == true)
        {
            totalBetAmount = Convert.ToDouble(User.Strings[betKey]);
        }
        string betCountKey = GetBetCountKey();
        if (User.Strings.ContainsKey(betCountKey))
        {
            totalBetCount = Convert.ToInt32(User.Strings[betCountKey]);
        }

        // increment
        totalBetCount++;
        totalBetAmount += bet;
        AverageBet = totalBetAmount / totalBetCount;
        User.Strings[betKey] = totalBetAmount.ToString();
        User.Strings[betCountKey] = totalBetCount.ToString();
    }
    /// <summary>
    /// Returns the highest possible bet, the first bet at or above MinBet, and the two bets just
    /// below that one, using 0 where none exists. For example, bets [10, 50, 100, 500] with MinBet
    /// 60 give index 2 and the result [500, 100, 50, 10]. First throws if no bet reaches MinBet.
    /// </summary>
    public List<double> GetInfoBets()
    {
        List<double> result = new List<double>();
        List<double> bets = MachineEventManager.Instance.GetPossibleBetsForCurrentMachine();

        int currentBetIndex = bets.Select((bet, index) => new { bet, index }).First(b => b.bet >= this.Metadata.MinBet).index;

        result.Add(bets[bets.Count - 1]);
        result.Add(bets[currentBetIndex]);
        result.Add(currentBetIndex > 0 ? bets[currentBetIndex - 1] : 0);
        result.Add(currentBetIndex > 1 ? bets[currentBetIndex - 2] : 0);

        return result;
    }
    public void PlaySound(MachineEventSound sound)
    {
        // Only BONUS_MUSIC stops the current audio first. A value not in the switch plays nothing.
        AudioClip clip = null; bool stopMusic = false;
        switch (sound)
        {
            case MachineEventSound.RESOURCE_DROP:
                clip = Resources.Load<AudioClip>("Audio/machine_event_ticket_flyup");
                break;
            case MachineEventSound.START_ROUND:
                clip = Resources.Load<AudioClip>("Audio/machine_event_raffle_start");
                break;
            case MachineEventSound.END_ROUND:
                clip = Resources.Load<AudioClip>("Audio/machine_event_raffle_end");
                break;
            case MachineEventSound.BONUS_MUSIC:
                clip = Resources.Load<AudioClip>("Audio/machine_event_music_raffle");
                stopMusic = true;
                break;
            case MachineEventSound.BONUS_END:
                clip = Resources.Load<AudioClip>("Audio/machine_event_bonus_end");
                break;
            case MachineEventSound.OPEN_GIFT:
                clip = Resources.Load<AudioClip>("Audio/machine_event_open_gift");
                break;
        }
        if (clip != null)
        {
            if (stopMusic) { SlotsAudioManager.Instance.Stop(); }
            SlotsAudioManager.Instance.Play(clip);
        }
    }
    public void StartRound()
    {
        // Falls back to now when no start date is stored for this event.
        var startDate = DateTime.Now;
        string startDateKey = GetStartDateKey();
        if (User.Strings.ContainsKey(startDateKey))
        {
            // On a parse failure TryParse leaves startDate at DateTime.MinValue.
            DateTime.TryParse(User.Strings[startDateKey], out startDate);
        }
        // If TriggerStart rejects the stored date, the round is ended, which clears the bet
        // totals, and started again from now. Either way the date used is written back.
        bool triggerStart = Metadata.TriggerStart(startDate);
        if (triggerStart == false)
        {
            EndRound();
            startDate = DateTime.Now;
            // apply
            Metadata.TriggerStart(startDate);
        }
        else
        {
            PlaySound(MachineEventSound.START_ROUND);
        }
        User.Strings[startDateKey] = startDate.ToString();
    }
    public int CheckRound()
    {
        return Metadata.TriggerCheck(this);
    }
    public void EndRound()
    {
        // Clearing the start date and both bet totals makes the next round start from zero.
        string startDateKey = GetStartDateKey();
        if (User.Strings.ContainsKey(startDateKey))
        {
            User.Strings.Remove(startDateKey);
        }
        // reset the per round cache vars
        string betKey = GetBetKey();
        if (User.Strings.ContainsKey(betKey))
        {
            User.Strings.Remove(betKey);
        }
        string betCountKey = GetBetCountKey();
        if (User.Strings.ContainsKey(betCountKey))
        {
            User.Strings.Remove(betCountKey);
        }
    }
    public string RoundStatus()
    {
        return Metadata.TriggerStatus();
    }
    public Dictionary<string, object> RoundData()
    {
        return Metadata.TriggerData();
    }
    public GameObject GetMainPrefab()
    {
        return Resources.Load("MachineEventBonusPrefabs/MachineEventBonusView") as GameObject;
    }
    public GameObject GetChildPrefab()
    {
        return Resources.Load(Metadata.GamePrefab) as GameObject;
    }
    public BaseMachineEventBonusMachine GetChildMachine(MainMachineEventBonusMachine parent, GameObject childMachineGameObject)
    {
        var childMachine = childMachineGameObject.GetComponent(Metadata.MachineClass) as BaseMachineEventBonusMachine;
        childMachine.Init(parent);
        return childMachine;
    }
    public void OnBonusGameComplete()
    {
        // The round is ended first, so StartRound finds no stored date and begins from now.
        EndRound();
        if (IsActive())
        {
            StartRound();
        }
    }
    public GenericMachineEventWinning GetResourceWinning(double bet, System.Random rand)
    {
        if (IsValidBet(bet))
        {
            // Next(1, 100) yields 1 to 99. For example, a DropRate of 0.25 wins on rolls of 25 or
            // less.
            int randomInt = rand.Next(1, 100);
            if (randomInt <= Metadata.DropRate * 100)
            {
                return new GenericMachineEventWinning(
                    ResourceName,
                    Convert.ToDouble(Metadata.ResourcePerDrop),
                    Name);
            }
        }
        return null;
    }
    private void Parse(Dictionary<string, object> config)
    {
        ParseRequiredFields(config);
        ParseOptionalFields(config);
    }
    private void ParseRequiredFields(Dictionary<string, object> config)
    {
        // REQUIRED values which will throw an exception of missing or invalid
        Name = MachineEventManager.TryToLoadConfig(config, "Name") as string;
    }
    private void ParseOptionalFields(Dictionary<string, object> config)
    {
        // OPTIONAL with default value
        var conditions = MachineEventManager.TryToLoadConfig(config, "Conditions", new List<Condition>(), false) as List<object>;
        Conditions = Condition.ParseConditions(conditions);
    }
    private string GetStartDateKey()
    {
        return Name + "_LastStartDate";
    }
    private string GetBetKey()
    {
        return ResourceName + "_Bet";
    }
    private string GetBetCountKey()
    {
        return ResourceName + "_BetCount";
    }
}

public class MachineEventException : Exception { public MachineEventException(string message) : base(message) {} } // purely for easy identification in stack traces
