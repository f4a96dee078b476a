// Stand-in for UnityEngine: SystemInfo, read from the machine the program runs on (it has no graphics device).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; }
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static DeviceType deviceType
		{
			get { return DeviceType.Desktop; }
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static int graphicsMemorySize
		{
			// Fixed at zero here, as is maxTextureSize, while Unity reports the figures of the
			// real graphics device.
			get { return 0; }
		}

		public static int maxTextureSize
		{
			get { return 0; }
		}
	}
}
