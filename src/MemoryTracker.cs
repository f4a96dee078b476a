using System;
using System.Diagnostics;

// The process's memory as the system sees it: what it holds, what is still free, and the most it may have.
public static class MemoryTracker
{
	public class MemoryStatus
	{
		public long ReservedBytes;
		public long FreeBytes;
		public long MaxBytes;
	}

	public static MemoryStatus GetCurrentMemoryStatus()
	{
		GCMemoryInfo info = GC.GetGCMemoryInfo();
		using (Process process = Process.GetCurrentProcess())
		{
			return new MemoryStatus { ReservedBytes = process.WorkingSet64, FreeBytes = Math.Max(0, info.TotalAvailableMemoryBytes - info.MemoryLoadBytes), MaxBytes = info.TotalAvailableMemoryBytes };
		}
	}
}
