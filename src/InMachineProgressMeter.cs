/*
 * Base for progress indicators shown inside a machine. Initialize stores the machine name and
 * builds the namespaced resource key, and subclasses supply the step, completion and reset
 * behaviour.
 */
using UnityEngine;

public abstract class InMachineProgressMeter : MonoBehaviour 
{
  public const string MACHINE_PROGRESSION_RESOURCE_PREFIX = "BonusFragment";

  public float StepAnimationTime;
  public float CompletionAnimationTime;
  public float ResetAnimationTime;
  public bool UseAnteResource;

  protected string m_machineName;

  public DooberEmitter DooberEmitter;
 
  public string NamespacedResource { get; private set; }

  public virtual void Initialize(string machineName)
  {
    m_machineName = machineName;
    // For example, a machine named "Foo" with UseAnteResource set gives "BonusFragmentFooAnte";
    // without the flag it gives "BonusFragmentFoo".
    NamespacedResource = MACHINE_PROGRESSION_RESOURCE_PREFIX + machineName + (UseAnteResource ? "Ante" : string.Empty);
  }

  public abstract void IncrementIndicator();

  public abstract void Complete();

  public abstract void Reset();
}
