/// <summary>
/// Three queue orders, LINEAR, CYCLIC and RANDOM, valued 0, 1 and 2.
/// </summary>
public enum QueueType
{
	LINEAR,
	CYCLIC,
	RANDOM
}
