using System;

// An inclusive range of values, used as a key for weighted tables (see RocketCardAlbum).
public class Range<T> where T : IComparable<T>
{
	private readonly T Min;
	private readonly T Max;

	public Range(T min, T max)
	{
		Min = min;
		Max = max;
	}

	public bool ContainsValue(T value)
	{
		return Min.CompareTo(value) <= 0 && value.CompareTo(Max) <= 0;
	}
}
