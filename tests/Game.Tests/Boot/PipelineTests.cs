/*
 * Tests InitPipeline ordering: a step starts once all its dependencies have completed, whatever
 * order the steps were added in, and OnStepCompleted reports each finish as completed/total. A
 * throwing step is logged as an error and never completes, so the steps that depend on it never
 * run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
	[Collection("Engine")]
	public class PipelineTests
	{
		/// <summary>
		/// Keeps the completion callback instead of calling it, so the test decides when Slow
		/// finishes. It never writes to ran.
		/// </summary>
		private class HeldStep : IInitStep
		{
			public Action Done;

			public HeldStep(string name)
			{
				Name = name;
			}

			public string Name { get; private set; }

			public void Execute(Action onComplete, Action<Exception> onFailed)
			{
				Done = onComplete;
			}
		}

		[Fact]
		public void EachStepStartsOnceItsDependenciesAreDoneAndProgressCountsToTheTotal()
		{
			var ran = new List<string>();
			var progress = new List<string>();
			var slow = new HeldStep("Slow");
			IInitStep quick = InitLambda.Action("Quick", () => ran.Add("Quick"));
			IInitStep both = InitLambda.Action("Both", () => ran.Add("Both"));
			IInitStep last = InitLambda.Action("Last", () => ran.Add("Last"));
			InitPipeline pipeline = InitPipeline.Create(graph =>
			{
				graph.AddItem(last).DependsOn(both);
				graph.AddItem(both).DependsOn(slow, quick);
				graph.AddItem(slow);
				graph.AddItem(quick);
			});
			pipeline.OnStepCompleted += (sender, e) => progress.Add(e.CompletedStepName + " " + e.CompletedSteps + "/" + e.TotalSteps);

			pipeline.Run();
			// Run returns while Slow is still pending. Quick has no dependencies and finishes at
			// once; Both waits for Slow as well.
			Assert.Equal(new[] { "Quick" }, ran);

			slow.Done();
			Assert.Equal(new[] { "Quick", "Both", "Last" }, ran);
			// Progress counts every step, including Slow, which never wrote to ran: 1/4 to 4/4 in
			// finishing order.
			Assert.Equal(new[] { "Quick 1/4", "Slow 2/4", "Both 3/4", "Last 4/4" }, progress);
		}

		[Fact]
		public void AFailedStepHoldsBackItsDependentsAndThePipelineNeverFinishes()
		{
			EngineLoop.Reset();
			var errors = new List<string>();
			Application.LogCallback log = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
			Application.logMessageReceived += log;
			var ran = new List<string>();
			int completed = 0;
			// This step throws, and Run must log the exception rather than let it escape.
			IInitStep broken = InitLambda.Action("LoadGameConfig", () => { throw new InvalidOperationException("no Game.bytes"); });
			IInitStep after = InitLambda.Action("LoadUser", () => ran.Add("LoadUser"));
			IInitStep aside = InitLambda.Action("InitPlugins", () => ran.Add("InitPlugins"));
			InitPipeline pipeline = InitPipeline.Create(graph =>
			{
				graph.AddItem(broken);
				graph.AddItem(after).DependsOn(broken);
				graph.AddItem(aside);
			});
			pipeline.OnStepCompleted += (sender, e) => completed = e.CompletedSteps;

			try
			{
				pipeline.Run();
			}
			finally
			{
				Application.logMessageReceived -= log;
			}

			// The independent InitPlugins still runs, and LoadUser, which waits on the failed
			// step, never does.
			Assert.Equal(new[] { "InitPlugins" }, ran);
			Assert.Equal(1, completed);
			// The logged error names the failed step and includes the exception's message.
			Assert.Contains(errors, e => e.Contains("LoadGameConfig") && e.Contains("no Game.bytes"));
		}
	}
}
