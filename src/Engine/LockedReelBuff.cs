namespace Engine
{
	public class LockedReelBuff : Buff
	{
	}
}
