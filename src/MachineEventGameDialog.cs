/*
 * Keeps the bonus machine view passed to Init and, on close, deactivates and destroys that view
 * before running the base close.
 */
using UnityEngine;

class MachineEventGameDialog : MachineEventsBaseDialog
{
    private MainMachineEventBonusMachine View;

    public void Init(MainMachineEventBonusMachine view)
    {
        View = view;
    }

    public override void Close()
    {
        View.gameObject.SetActive(false);
        MonoBehaviour.Destroy(View.gameObject);
        base.Close();
    }
}
