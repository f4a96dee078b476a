/*
 * Measures frame rate over half-second windows, shows it on the attached GUIText colored by speed,
 * and keeps the newest 120 window averages in a rolling list. Every 60 seconds, unless the
 * "SuppressQoS" experiment value is nonzero, it gathers memory figures, averages that list over
 * several spans and merges gameplay, spin and general heartbeat data from StatsManager into one
 * "HeartBeat" event. Start must find a GUIText or the component disables itself, and the label
 * stays hidden until ToggleVisible(true).
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections.Generic;

public class FPSTracker : MonoBehaviour {
	#region Variables ---------------------------------------------
    /// <summary>
    /// Bytes per megabyte; e.g. 2097152 bytes divided by this gives 2.
    /// </summary>
    public const float SizeMb = 1024f * 1024f;
	/// <summary>
	/// When non-empty, this text is appended to the FPS label.
	/// </summary>
	public string MemoryValue { get { return m_memoryValue; } set { m_memoryValue = value;} }
	private string m_memoryValue = null;
	
    const float UpdateInterval = 0.5f;
	const float StatsInterval = 60.0f;

    float accum = 0.0f;          // FPS accumulated over the interval
    int frames = 0;              // Frames drawn over the interval
    float timeLeftUpdate = 0.0f; // Left time for current interval
    float timeLeftStats = 0.0f;  // Left time for current interval

	/// <summary>
	/// Newest window average sits at the front; it is capped at 120 entries, which at 0.5 s per
	/// window is one minute.
	/// </summary>
	readonly LinkedList<float> m_rollingFps = new LinkedList<float>();
	#endregion
	
	#region Initializers -------------------------------------------
	void Start()
	{
        // Without a GUIText the component disables itself, so Update never runs.
        if (!GetComponent<GUIText>())
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
		
        timeLeftUpdate = UpdateInterval;
		timeLeftStats = StatsInterval;
		this.GetComponent<GUIText>().enabled = false;
    }
	#endregion

	#region Updaters -----------------------------------------------
	void Update()
	{
		// Do calculations
        timeLeftUpdate -= Time.deltaTime;
        timeLeftStats -= Time.deltaTime;
        // Adds each frame's instantaneous rate scaled by timeScale; e.g. deltaTime 0.02 at
        // timeScale 1 adds 50, and a paused game adds 0.
        accum += Time.timeScale / Time.deltaTime;
        frames++;

        // GUI update
        if (timeLeftUpdate <= 0.0)
        {
            // frames is at least 1 here because it is incremented every frame before this check.
            float fps = accum / frames;

            m_rollingFps.AddFirst(fps);
            // Drops the oldest window once the list passes 120 entries.
            if (m_rollingFps.Count > 2 * 60) {
				m_rollingFps.RemoveLast();
            }
			string format = System.String.Format("{0:F2} FPS", fps );
			
			if (!string.IsNullOrEmpty(MemoryValue))
				format += MemoryValue;
			
            GetComponent<GUIText>().text = format;
            // Below 10 FPS shows red, 10 up to 30 yellow, 30 and above green.
            if (fps < 10)        GetComponent<GUIText>().material.color = Color.red;
            else if (fps < 30)   GetComponent<GUIText>().material.color = Color.yellow;
            else                 GetComponent<GUIText>().material.color = Color.green;

            // The timer restarts at the full interval, so any overshoot past zero is dropped.
            timeLeftUpdate = UpdateInterval;
            accum = 0;
            frames = 0;
        }

		// Do once every x sec
		if (timeLeftStats <= 0f) {

			// Stats are gathered and sent only when this experiment returns 0.
			if (UserManager.Instance.GetExperiment("SuppressQoS") == 0)
			{
				var totalInUse = Profiler.GetTotalAllocatedMemory() / SizeMb;
				var totalReserved = Profiler.GetTotalReservedMemory() / SizeMb;
				var totalUnusedReserved = Profiler.GetTotalUnusedReservedMemory() / SizeMb;

				float osReserved = 0f;
				float osFree = 0f;
				float osMax = SystemInfo.systemMemorySize;

				var status = MemoryTracker.GetCurrentMemoryStatus();
				if (status != null) {
					osReserved = status.ReservedBytes / SizeMb;
					osFree = status.FreeBytes / SizeMb;
					// A nonpositive MaxBytes keeps SystemInfo.systemMemorySize, which is already
					// in MB.
					osMax = status.MaxBytes > 0 ? status.MaxBytes / SizeMb : osMax;
				}

				// memory used by the process (allocated), allocated from the OS
	        	var qosMemoryStats = new Dictionary<string, object> () {
					{ "scene", Application.loadedLevelName },
					{ "uptime", Time.realtimeSinceStartup },
					{ "latestMachine", string.IsNullOrEmpty(SlotLoader.LatestMachine) ? "none" : SlotLoader.LatestMachine },
					{ "gameAllocated", totalInUse },
					{ "gameReserved", totalReserved },
					{ "gameReservedUnused", totalUnusedReserved},
					{ "systemReserved", osReserved},
					{ "systemFree", osFree},
					{ "systemMemorySize", osMax},
					{ "percentSystemUsed", osReserved/osMax}
				};

				var qosFramerateStats = new Dictionary<string, object>() {
					{ "scene", Application.loadedLevelName },
					{ "uptime", Time.realtimeSinceStartup },
					{ "latestMachine", string.IsNullOrEmpty(SlotLoader.LatestMachine) ? "none" : SlotLoader.LatestMachine },
				}; 

				// Walks newest-first and, at counts 2, 10, 30, 60 and 120, stores the running
				// average of that many windows, i.e. the last 1, 5, 15, 30 and 60 seconds. With
				// only 12 entries, just interval-1 and interval-5 are set.
				int index = 0;
				float totalFps = 0;
				foreach (var fps in m_rollingFps) {
					index++;
					totalFps += fps;
					switch (index) {
					case 2:			// 1 second
						qosFramerateStats["interval-1"] = totalFps / index;
	    	        	continue;
					case 10:		// 5 seconds
	    	        	qosFramerateStats["interval-5"] = totalFps / index;
	    	        	continue;
					case 30:		// 15 seconds
	    	       		qosFramerateStats["interval-15"] = totalFps / index;
	    	        	continue;
					case 60:		// 30 seconds
	    	        	qosFramerateStats["interval-30"] = totalFps / index;
	    	        	continue;
					case 2 * 60:		// 1 minute
	    	        	qosFramerateStats["interval-60"] = totalFps / index;
	    	        	continue;
					}
				}

	        	var perfStats = new Dictionary<string, object>();

				// Prefixes keep keys from different sources from colliding in one dictionary.
				foreach (var entry in qosMemoryStats)
					perfStats["QoSMemoryUsage_" + entry.Key] = entry.Value;

				foreach (var entry in qosFramerateStats)
					perfStats["QoSFramerate_" + entry.Key] = entry.Value;

				var gameplayHeartbeatData = StatsManager.Instance.GetGameplayHeartbeatStatsData();
				foreach (var entry in gameplayHeartbeatData)
					perfStats["Gameplay_" + entry.Key] = entry.Value;

				// Each heartbeat store is cleared after its entries are copied, so the next event
				// carries only newer data.
				StatsManager.Instance.ClearGameplayHeartbeatStatsData();
				var spinHeartbeatData = StatsManager.Instance.GetSpinHeartbeatStatsData();
				foreach (var entry in spinHeartbeatData)
					perfStats["Spin_" + entry.Key] = entry.Value;

				StatsManager.Instance.ClearSpinHeartbeatStatsData();
				var generalHeartbeatData = StatsManager.Instance.GetGeneralHeartbeatStatsData();
				foreach (var entry in generalHeartbeatData)
					perfStats["General_" + entry.Key] = entry.Value;

				StatsManager.Instance.ClearGeneralHeartbeatStatsData();

				StatsManager.Instance.LogEvent("HeartBeat", perfStats);
					
			}
      		
      		// Do it all again
			timeLeftStats = StatsInterval;
		}
	}
	#endregion

	public void ToggleVisible(bool visible)
	{
		// Only shows or hides the label; FPS measuring and stats continue either way.
		GetComponent<GUIText>().enabled = visible;
	}
}
