/*
 * A GameStateMachine is checked for the order of exits and entries and for the state's Active
 * flag. A DialogManager is checked for showing one dialog at a time, holding later ones in a queue
 * until the open one closes.
 */
using System.Collections.Generic;
using Assets.SlotMachineLogic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("Engine")]
	public class StateAndDialogTests
	{
		/// <summary>
		/// The log suffix appears only when Active is unexpected. An entry logged without "
		/// inactive" shows the state was active on entry, and an exit logged without " active"
		/// shows it was deactivated before exit.
		/// </summary>
		private class LoggingState : GameState
		{
			public readonly List<string> Log;
			public readonly string Name;

			public LoggingState(List<string> log, string name)
			{
				Log = log;
				Name = name;
			}

			public override void EnterState()
			{
				Log.Add("enter " + Name + (Active ? "" : " inactive"));
			}

			public override void ExitState()
			{
				Log.Add("exit " + Name + (Active ? " active" : ""));
			}
		}

		[Fact]
		public void ATransitionExitsTheCurrentStateThenEntersTheNext()
		{
			GameStateMachine machine = new GameStateMachine();
			List<string> log = new List<string>();
			LoggingState first = new LoggingState(log, "first");
			LoggingState second = new LoggingState(log, "second");
			machine.TransitionTo(first);
			machine.TransitionTo(second);
			Assert.Equal(new[] { "enter first", "exit first", "enter second" }, log);
			Assert.Same(second, machine.CurrentState);
			// TransitionTo sets the state's back-reference to its machine.
			Assert.Same(machine, second.StateMachine);
			Assert.False(first.Active);
		}

		[Fact]
		public void AQueuedDialogOpensOnlyAfterThePreviousOneCloses()
		{
			EngineLoop.Reset();
			GameObject prefab = EngineLoop.BuildAsset(() => new GameObject("GenericDialog"));
			// With animateIn off, the test expects the first dialog to be active at once, with no
			// frames run.
			prefab.AddComponent<DialogView>().animateIn = false;
			// The manager loads the prefab by the name "GenericDialog" under this resource path.
			EngineLoop.RegisterResource("DialogPrefabs/GenericDialog", prefab);
			GameObject ui = new GameObject("UI");
			DialogManager manager = new DialogManager(ui.AddComponent<UnityRunner>());

			DialogView first = manager.CreateAndQueueDialog<DialogView>("GenericDialog");
			DialogView second = manager.CreateAndQueueDialog<DialogView>("GenericDialog");
			Assert.True(first.gameObject.activeSelf);
			// The second dialog is created inactive and waits in the queue.
			Assert.False(second.gameObject.activeSelf);
			Assert.Equal(new[] { second }, manager.GetQueuedDialogs());

			// Closing promotes the queued dialog at once, within the same call.
			first.Close();
			Assert.True(second.gameObject.activeSelf);
			Assert.Equal(new[] { second }, manager.GetCurrentDialogs());
			Assert.Empty(manager.GetQueuedDialogs());
		}
	}
}
