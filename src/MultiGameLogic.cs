using Engine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MultiGameLogic 
{
	public AudioClipReferences AudioReferences;
	private UILogic UI;

	public MultiGameLogic(MultiMachineConfig config, List<SingleLineSlotMachine> machines, UILogic ui)
	{
		MultiMachineConfig = config;
		Machines = machines;
		AdjustBet(0, GetDefaultBet(), false);

		UI = ui;
	}

    public MultiMachineConfig MultiMachineConfig { get; private set; }
    public List<SingleLineSlotMachine> Machines { get; private set; }

	public bool AutoSpinning { get; set; }
    public Action<double, double, bool, bool> OnBetChange { get; set; }
    
    public bool CanSpin()
    {
        User user = UserManager.Instance.User;
        double bet = user.BetAmount;
        return Machines[0].CanSpin(bet * Machines.Count, user);
    }

    public List<Spin> Spin()
    {
        UserManager.Instance.LastMachineSpunInSession = MultiMachineConfig.Name;

		List<Spin> spins = new List<Spin>();

        User user = UserManager.Instance.User;

		foreach (SingleLineSlotMachine machine in Machines)
		{
			spins.Add(machine.Spin(user.BetAmount, user, new SpinOptions()));
			
            ChallengeManager.Instance.OnBet(user.BetAmount);
			PiggyBankManager.Instance.OnBet(user.BetAmount);
			if (UserManager.Instance.GetExperiment("Purchase_Protection") > 0)
			{
				PlatformConstants.PurchaseManager.PurchaseProtectedSpin();
			}
		}
		
		UI.CurrentSlotMachineUI.SpinBetDoober(5);

        UserManager.Instance.Save();

        return spins;
    }
	
	// Change the user's bet.  A direction of -1 will decrease the bet by a level, 1 will increase it by a level, 0 just refreshes.
	public double AdjustBet(int direction, double current = 0, bool maxBet = false)
	{
		if (current <= 0) 
		{
			current = UserManager.Instance.User.BetAmount;
		}
		
		List<Bet> bets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
		int index = 0;
		for (int i = 0; i < bets.Count; i++)
		{
			if (bets[i].BetAmount > current)
			{
				index = i - 1;
				break;
			}
			else
			{
				index = i;
			}
		}

        if (maxBet && direction == 1)
        {
            index = bets.Count - 1;
        }
        else if (maxBet && direction == -1)
        {
            index = 0;
        }
        else
        {
            index += direction;
        }
		
        if (index < 0)
        {
            if (direction == 0) // for now we can imagine that this situation should only ever be hit during startup
            {
                if (GameConfig.Instance.DefaultMinBet())
                {
                    index = 0;
                }
                else if (UserManager.Instance.User.Level.LevelNum <= 1)
                {
                    index = bets.Count - 1;
                }
                else
                {
                    index = 0;
                }
            }
            else
            {
                index = 0;
            }
        }
        else if (index >= bets.Count)
        {
            index = bets.Count - 1;
        }
		
		bool couldIncrease = !(index == bets.Count - 1);
		bool couldDecrease = !(index == 0);
		
        double newBetAmount = bets[index].BetAmount;
		UserManager.Instance.User.BetAmount = newBetAmount;
		
        if (OnBetChange != null)
        {
			OnBetChange(current, newBetAmount, couldDecrease, couldIncrease);
        }

		return newBetAmount;
	}

	// Retrieve the default bet amount.
	public double GetDefaultBet()
	{
		int levelNum = UserManager.Instance.User.Level.LevelNum;
		int index = 0;

		List<Bet> bets = ConfigManager.Instance.GetBetsForLevel(levelNum);

		if (levelNum < 5)
		{
			 return bets[index].BetAmount;
		}
		else
		{
			index = 0;
			double bankroll = UserManager.Instance.User.Credits;
			double idealBet = bankroll * 0.06;
			double best = Math.Abs(idealBet - bets[0].BetAmount);
			for (int i = 0; i < bets.Count; i++)
			{
				double current = Math.Abs(idealBet - bets[i].BetAmount);
				if (current < best)
				{
					index = i;
					best = current;
				}
			}
			return bets[index].BetAmount;
		}
	}
}
