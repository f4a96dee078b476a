// Stand-in for UnityEngine: ParticleSystem, which keeps its play state and how long its particles live, over the frame loop's time, and draws nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		float playStart = -1f;
		float aliveUntil = float.NegativeInfinity;

		public float duration = 5f;
		public bool loop;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public bool enableEmission = true;

		public bool isPlaying
		{
			get { return playStart >= 0f && (loop || Time.time < playStart + duration); }
		}

		public void Play()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				if (!system.isPlaying)
				{
					system.playStart = Time.time;
				}
			}
		}

		public void Stop()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				if (system.isPlaying && system.enableEmission)
				{
					system.aliveUntil = Mathf.Max(system.aliveUntil, Time.time + system.startLifetime);
				}
				system.playStart = -1f;
			}
		}

		/// <summary>
		/// No particles exist in this stub: count only has to be positive to keep IsAlive true for
		/// startLifetime seconds, while Unity creates that many particles.
		/// </summary>
		public void Emit(int count)
		{
			if (count > 0)
			{
				aliveUntil = Mathf.Max(aliveUntil, Time.time + startLifetime);
			}
		}

		public bool IsAlive()
		{
			foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
			{
				bool emitted = system.playStart >= 0f && system.enableEmission && Time.time < system.playStart + system.duration + system.startLifetime;
				if (system.isPlaying || emitted || Time.time < system.aliveUntil)
				{
					return true;
				}
			}
			return false;
		}
	}
}
