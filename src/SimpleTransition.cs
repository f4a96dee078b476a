/*
 * Runs a list of configured steps as operations on a MachineOperationQueue. A step may spawn a
 * random prefab, feed credit amounts to its CreditAmountTarget components and raise a named event.
 * It then holds for its duration, after which its spawned object is destroyed. Trigger copies
 * OnEvent and Root into every step, so both must be set before it is called. When the queue
 * empties, the steps' OnExecute callbacks are cleared and OnComplete fires.
 */
using Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleTransition : MonoBehaviour
{
    public System.Action OnComplete { get; set; }    
    public System.Action<string> OnEvent { get; set; }

    public List<TransitionStep> Steps;
    public SimpleMachineRoot Root;

    readonly MachineOperationQueue Queue = new MachineOperationQueue();

    public string GetName()
    {
        // Unity appends "(Clone)" to instantiated objects, so this returns the prefab's name.
        return name.Replace("(Clone)", string.Empty);
    }

    /// <summary>
    /// This function starts the transition execution flow.
    /// </summary>
    public void Trigger()
    {
        if (Steps == null || Steps.Count == 0)
        {
            Debug.LogError("SimpleTransition " + name + " has no steps defined");
            return;
        }

        foreach (TransitionStep step in Steps)
        {
            step.OnEvent = OnEvent;
            step.Root = Root;

            if (step.DontWait)
            {
                Queue.Append(new TransitionStepOperation(step));
            }
            else
            {
                Queue.Push(new TransitionStepOperation(step));
            }
        }

        // The empty callback is wired before Execute so that a queue finishing at once still
        // reports completion.
        Queue.OnQueueEmpty = OnQueueEmpty;
        Queue.Execute();

    }

    /// <summary>
    /// Skips the current step in the transition chain, if Skip has already been called or the step is not interruptible, this
    /// function will have no effect.
    /// </summary>
    public void Skip()
    {
        Queue.Skip();
    }

    void OnQueueEmpty()
    {
        // OnExecute handlers belong to one run, so they are dropped before a later Trigger can
        // reuse the steps.
        foreach (TransitionStep step in Steps)
        {
            step.OnExecute = null;
        }

        if (OnComplete != null)
        {
            OnComplete();
        }
        
    }

    #region TransitionStep class
    [Serializable]
    public class TransitionStep
    {
        public System.Action<TransitionStepOperation> OnExecute { get; set; }

        public float DurationSeconds;
        public GameObject[] PrefabToSpawn;
        public Transform Parent;
        public bool DontWait;
        public bool Swappable;
        public bool NotSkippable;

        public System.Action<string> OnEvent;

        public SimpleMachineRoot Root { get; set; }
        
        public GameObject GetRandomPrefab()
        {
            if (PrefabToSpawn.Length == 0)
            {
                return null;            
            }

            // The int overload of Random.Range excludes its maximum, so every prefab can be
            // chosen.
            return PrefabToSpawn[UnityEngine.Random.Range(0, PrefabToSpawn.Length)];
        }
    }

    public class TransitionStepOperation : MachineOperation
    {
        public TransitionStepOperation(TransitionStep step)
        {
            // Steps are skippable unless marked NotSkippable.
            Skippable = !step.NotSkippable;
            Step = step;
        }

        public TransitionStep Step { get; private set; }
        public GameObject SpawnedInstance { get; private set; }

        protected override IEnumerator Process()
        {
            GameObject prefabToSpawn = Step.GetRandomPrefab();
            if (prefabToSpawn != null)
            {
                if (Step.Parent != null)
                {
                    SpawnedInstance = Util.InstantiateOnParent(prefabToSpawn, Step.Parent);
                    // Copying the prefab's local position keeps its authored offset relative to
                    // the new parent.
                    SpawnedInstance.transform.localPosition = prefabToSpawn.transform.localPosition;
                }
                else
                {
                    SpawnedInstance = (GameObject)UnityEngine.Object.Instantiate(prefabToSpawn);
                }

                if (!SpawnedInstance.activeSelf)
                {
                    // Prefabs saved inactive are switched on so their content shows.
                    SpawnedInstance.SetActive(true);
                }

                // Sweeten up the transition w/ common things you might want
                AssignAutomaticScriptValues();
            }

            if (Step.OnExecute != null)
            {
                // The handler receives the operation itself, so it can reach SpawnedInstance.
                Step.OnExecute(this);  
            }        	
            
            // The step lasts its full duration even when no prefab was spawned.
            yield return new WaitForSeconds(Step.DurationSeconds);
        }

        protected override void OnSkippedOrCompleted()
        {
            if (SpawnedInstance != null)
            {
                // Spawned objects live only for their own step, whether it finished or was
                // skipped.
                UnityEngine.Object.Destroy(SpawnedInstance);
            }
        }
        

        private void AssignAutomaticScriptValues()
        {
            // Assign the win amount to rollups, with part of the step time as its duration
            UILogic logic = FindObjectOfType<UILogic>();

            if (logic != null && logic.CurrentSlotMachineUI != null)
            {
                CreditAmountTarget[] counterFields = SpawnedInstance.GetComponents<CreditAmountTarget>();
                foreach (CreditAmountTarget target in counterFields)
                {
                    // Get the delta from the last spin result
                    double amount = target.IsDelta && Step.Root != null && Step.Root.LastSpinResult.Spin != null
                        ? Step.Root.LastSpinResult.Spin.GetCreditsAwarded() 
                        : logic.CurrentSlotMachineUI.WinAmount;

                    // The rollup takes 30% of the step time; for example, a 2-second step rolls up
                    // over 0.6 seconds. Delta targets get the last spin's award when a root and
                    // spin exist, and the UI's WinAmount otherwise.
                    target.Increment(amount, false, Step.DurationSeconds*.3f);
                }
                
            }
            
            // Check for this object being transition event
            SimpleTransitionEvent evt = SpawnedInstance.GetComponent<SimpleTransitionEvent>();
            // Only a SimpleTransitionEvent on the spawned root object is checked, not on its
            // children.
            if (evt != null && Step.OnEvent != null)
            {
                Step.OnEvent(evt.EventName);
            }

        }

    }
    #endregion



}
