namespace Engine
{
	public class SingleLineSlotMachine : ISlotMachine
	{
		public class PayoutBucket
		{
		}
	}
}
