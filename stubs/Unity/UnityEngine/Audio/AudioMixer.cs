// Stand-in for UnityEngine.Audio: AudioMixer with its groups and snapshots, which keeps its values and current snapshot and mixes nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

		public AudioMixerGroup outputAudioMixerGroup;

		public AudioMixer(string name, string[] groupPaths, string[] snapshotNames)
		{
			this.name = name;
			foreach (string path in groupPaths)
			{
				groups.Add(new AudioMixerGroup(this, path));
			}
			foreach (string snapshotName in snapshotNames)
			{
				snapshots.Add(new AudioMixerSnapshot(this, snapshotName));
			}
			currentSnapshot = snapshots.Count > 0 ? snapshots[0] : null;
		}

		public AudioMixerSnapshot currentSnapshot { get; internal set; }

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup group in groups)
			{
				if (string.IsNullOrEmpty(subPath) || group.path.IndexOf(subPath, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					found.Add(group);
				}
			}
			return found.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			return snapshots.Find(snapshot => snapshot.name == name);
		}

		/// <summary>
		/// Any name is stored and true is returned; Unity returns false for a parameter that isn't
		/// exposed.
		/// </summary>
		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		internal AudioMixerGroup(AudioMixer mixer, string path)
		{
			audioMixer = mixer;
			this.path = path;
			int slash = path.LastIndexOf('/');
			name = slash >= 0 ? path.Substring(slash + 1) : path;
		}

		internal string path { get; private set; }

		public AudioMixer audioMixer { get; private set; }
	}

	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public AudioMixer audioMixer { get; private set; }

		/// <summary>
		/// Switches at once; timeToReach is ignored and no values change.
		/// </summary>
		public void TransitionTo(float timeToReach)
		{
			audioMixer.currentSnapshot = this;
		}
	}
}
