// Stand-in for UnityEngine.Profiling: Profiler's memory figures, taken from the .NET heap.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		public static long GetTotalAllocatedMemory()
		{
			return GC.GetTotalMemory(false);
		}

		public static long GetTotalReservedMemory()
		{
			return Math.Max(GC.GetGCMemoryInfo().TotalCommittedBytes, GetTotalAllocatedMemory());
		}

		public static long GetTotalUnusedReservedMemory()
		{
			return GetTotalReservedMemory() - GetTotalAllocatedMemory();
		}
	}
}
