public abstract class Incentive
{
	public virtual void Refresh()
	{
	}

	public virtual void Clear()
	{
	}

	public abstract Incentive DeepCopy();
}
