/*
 * MachineOperationQueue runs operations one after another across frames. Append attaches an
 * operation to the last pushed one, and Skip cuts skippable waits short until it reaches a
 * SkipBlock. Queue pushes a 1 s wait before each logging lambda and logs "empty" through
 * OnQueueEmpty. The log therefore shows both order and timing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("Engine")]
	public class OperationQueueTests
	{
		private static MachineOperationQueue Queue(List<string> log, params string[] steps)
		{
			MachineOperationQueue queue = new MachineOperationQueue();
			foreach (string step in steps)
			{
				string name = step;
				// The true flag marks these waits as skippable; the Skip test shows them being
				// cut.
				queue.Push(new WaitOperation(1f, true));
				queue.Push(new LambdaOperation(() => log.Add(name)));
			}
			queue.OnQueueEmpty = () => log.Add("empty");
			return queue;
		}

		[Fact]
		public void OperationsRunInOrderOverFramesAndThenTheQueueIsIdle()
		{
			EngineLoop.Reset();
			List<string> log = new List<string>();
			MachineOperationQueue queue = Queue(log, "a", "b");
			queue.Execute();
			// Execute only starts the queue; the first wait holds it busy.
			Assert.False(queue.IsIdle);
			EngineLoop.RunFor(1.1f);
			// At 1.1 s only the first wait has ended.
			Assert.Equal(new[] { "a" }, log);
			EngineLoop.RunFor(1f);
			// OnQueueEmpty fires after the last operation and before the queue reports idle.
			Assert.Equal(new[] { "a", "b", "empty" }, log);
			Assert.True(queue.IsIdle);
		}

		[Fact]
		public void AnAppendedOperationRunsAlongsideTheLastPushedOne()
		{
			EngineLoop.Reset();
			List<string> log = new List<string>();
			MachineOperationQueue queue = new MachineOperationQueue();
			queue.Push(new WaitOperation(2f, false));
			// Appended to the 2 s wait, this lambda runs as that wait starts, not after it.
			queue.Append(new LambdaOperation(() => log.Add("appended")));
			queue.Push(new LambdaOperation(() => log.Add("pushed")));
			queue.Execute();
			// Execute runs the appended lambda at once, while "pushed" waits behind the 2 s wait.
			Assert.Equal(new[] { "appended" }, log);
			EngineLoop.RunFor(2.1f);
			Assert.Equal(new[] { "appended", "pushed" }, log);
		}

		[Fact]
		public void SkipCutsSkippableOperationsShortUpToASkipBlock()
		{
			EngineLoop.Reset();
			List<string> log = new List<string>();
			MachineOperationQueue queue = Queue(log, "a", "b");
			// This wait blocks Skip, so "c" still needs its full second.
			queue.Push(new WaitOperation(1f, true) { SkipBlock = true });
			queue.Push(new LambdaOperation(() => log.Add("c")));
			queue.Execute();
			// One frame runs first so the queue is underway when Skip is called.
			EngineLoop.Step();
			queue.Skip();
			EngineLoop.Step();
			// Skip ended both skippable waits within one frame, but stopped at the blocking wait.
			Assert.Equal(new[] { "a", "b" }, log);
			EngineLoop.RunFor(1.1f);
			Assert.Equal(new[] { "a", "b", "c", "empty" }, log);
		}
	}
}
