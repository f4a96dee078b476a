/*
 * Base behaviour for one machine feature: Init binds it to its machine and root and hooks the
 * operation queue's empty callback, a subclass's DoSpin pushes operations before calling the base
 * DoSpin to run them, and CanSpin holds spins back until the queue is idle again. The audio
 * helpers load clips through the root, falling back to Resources, and queued voice clips play one
 * after another by tracking when the last one ends. The stats helpers log bonus entry and exit
 * under the root's machine name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;
using UnityEngine.Audio;

public class SimpleMachineFeature : MonoBehaviour
{
	public AudioClip Music;
	public bool LoopMusic = true;
	public AudioMixerGroup MusicMixerGroup;
	public AudioClip PostFirstSpinMusic;
	public bool LoopPostFirstSpinMusic = true;
	public AudioMixerGroup PostFirstSpinMusicMixerGroup;
	public bool AllowMusicFading = true;
	public bool IsProgressive;
	public float FadeAmount = 0.5f;
	public SlotUxData UXData;

	public Action OnIdle;

	private float m_voiceEndTime;

	public ISlotMachine Machine { get; protected set; }

	public SimpleMachineRoot Root { get; protected set; }

	public MachineOperationQueue OperationQueue { get; private set; } = new MachineOperationQueue();

	public bool ShouldExit { get; set; }

	protected virtual void OnEnable()
	{
	}

	// A machine told to exit (a mission decided on the spin, MissionOnCompletionOperation) leaves once the spin has played out.
	protected virtual void OnQueueEmpty()
	{
		if (ShouldExit)
		{
			ShouldExit = false;
			Root.UI_OnGotoLobby(this, EventArgs.Empty);
		}
	}

	public virtual void Init(ISlotMachine machine, SimpleMachineRoot root)
	{
		Machine = machine;
		Root = root;
		// The handler is added only while the queue has none, so calling Init again does not make
		// OnQueueEmpty run twice each time the queue empties.
		if (OperationQueue.OnQueueEmpty == null)
		{
			OperationQueue.OnQueueEmpty += OnQueueEmpty;
		}
	}

	public virtual void PostRootInit()
	{
	}

	public virtual void PrepForSpin()
	{
	}

	public virtual void DoSpin(FeatureActionResult spin)
	{
		// This starts the queue, so a subclass pushes all of its operations before calling it.
		OperationQueue.Execute();
	}

	public virtual void FlushBackgroundQueue()
	{
		OperationQueue.ClearBackgroundQueue();
	}

	public virtual bool CanSpin()
	{
		// A missing queue counts as idle, so it never holds a spin back.
		return OperationQueue == null || OperationQueue.IsIdle;
	}

	public virtual bool IsBlockingUIActions()
	{
		// UI actions are blocked for exactly as long as a spin cannot start.
		return !CanSpin();
	}

	public void TrySkip()
	{
		if (OperationQueue != null)
		{
			OperationQueue.Skip();
		}
	}

	public void UpdateBetButtonStates(bool visible)
	{
		Root.UI.CurrentSlotMachineUI.SetBetButtonStates(visible);
	}

	public virtual void ChangeSnapshot()
	{
		// With no root or logic the feature counts as primary and gets the normal snapshot.
		bool primary = Root == null || Root.Logic == null || Machine == Root.Logic.PrimaryMachine;
		SlotsAudioManager.Instance.ChangeMixerSnapshot(primary ? "Normal play mode" : "Freespin play mode", 1f);
	}

	public AudioClip GetCurrentMusic()
	{
		return Music;
	}

	public AudioMixerGroup GetCurrentMusicMixer()
	{
		return MusicMixerGroup;
	}

	public bool ShouldLoopCurrentMusic()
	{
		return LoopMusic;
	}

	public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
	{
		return Root != null ? Root.LoadAsset<T>(assetName) : Resources.Load<T>(assetName);
	}

	public void PlayMachineAudio(string machineName, string clipName, string suffix, bool queued)
	{
		// LoadAsset is tried first, then the machine's own Resources folder; for example, clipName
		// "Win" with suffix "_2" tries "Audio/Win_2" and then machineName + "/Audio/Win_2".
		AudioClip clip = LoadAsset<AudioClip>("Audio/" + clipName + suffix) ?? Resources.Load<AudioClip>(machineName + "/Audio/" + clipName + suffix);
		if (clip == null)
		{
			return;
		}
		// A queued clip waits for the previous one: if that ends at 12.0 and Time.time is 10.5,
		// delay is 1.5 and the end time becomes 12.0 plus this clip's length; an unqueued clip
		// starts now but still moves the end time.
		float delay = queued ? Mathf.Max(0f, m_voiceEndTime - Time.time) : 0f;
		m_voiceEndTime = Time.time + delay + clip.length;
		// A coroutine cannot start on an inactive object, so there the clip plays at once and the
		// delay is dropped.
		if (delay > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(PlayDelayed(clip, delay));
		}
		else
		{
			SlotsAudioManager.Instance.Play(clip);
		}
	}

	public void TrackEnterBonus(ISlotMachine machine)
	{
		StatsManager.Instance.LogEvent("Machine_EnterBonus", new Dictionary<string, object> { { "machine", Root.GetMachineName() }, { "bonus", machine.GetMachineIdentifier() } });
	}

	public void FinalizeExitBonus(double total, bool bonusGame)
	{
		StatsManager.Instance.LogEvent("Machine_ExitBonus", new Dictionary<string, object> { { "machine", Root.GetMachineName() }, { "total", total }, { "bonusGame", bonusGame } }, false, 0, false, total);
	}

	private IEnumerator PlayDelayed(AudioClip clip, float delay)
	{
		yield return new WaitForSeconds(delay);
		SlotsAudioManager.Instance.Play(clip);
	}
}
