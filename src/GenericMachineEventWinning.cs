using Engine;

// A machine event's drop on a spin: the event's resource, granted as the winning's reward.
public class GenericMachineEventWinning : Winning
{
	public GenericMachineEventWinning(string resourceName, double amount, string eventName)
	{
		Payout = new Payout { RewardType = resourceName, Amount = amount };
		Reward = new Resource { Name = resourceName, Count = amount };
		EventName = eventName;
	}

	public string EventName { get; private set; }
}
