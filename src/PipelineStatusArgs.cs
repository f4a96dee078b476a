/*
 * Event data for step-by-step progress: the step just finished and how many of the total are done,
 * such as 3 of 8.
 */
using System;

public class PipelineStatusArgs : EventArgs
{
	public PipelineStatusArgs(string completedStepName, int completedSteps, int totalSteps)
	{
		CompletedStepName = completedStepName;
		CompletedSteps = completedSteps;
		TotalSteps = totalSteps;
	}

	public string CompletedStepName { get; private set; }
	public int CompletedSteps { get; private set; }
	public int TotalSteps { get; private set; }
}
