/*
 * Serializable spin and pause timings that a machine feature carries as its UXData.
 */
using System;

[Serializable]
public class SlotUxData
{
	public float SpinAcceleration;
	public bool VariableWinSpeed;
	public float SpinBigWinPause;
	public float SpinStandardWinPause;
	public float SpinLossPause;
	public float LockedReelSpinDelayDuration;
}
