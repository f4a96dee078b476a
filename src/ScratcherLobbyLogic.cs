/*
 * Shows the scratcher button only while an event is active, after letting the manager check for
 * free grants. Clicks open the event dialog and log a stat. The intro dialog opens when this event
 * has no stored cooldown date, or one day or more has passed since it.
 */
using UnityEngine;

public class ScratcherLobbyLogic : MonoBehaviour
{
    public tk2dUIItem ScratcherButton;
    
    private void Start()
    {
        ScratcherEventManager.Instance.CheckForFreeGrants();
        var activeEvent = ScratcherEventManager.Instance.ActiveEvent;
        if (activeEvent != null)
        {
            ScratcherButton.gameObject.SetActive(true);
            ScratcherButton.OnClick += () =>
            {
                ScratcherEventManager.Instance.OpenEventDialog();
                StatsManager.Instance.LogEvent("scratcherLobbyClick", new System.Collections.Generic.Dictionary<string, object>(), false, 0L, false, 0.0);
            };
            var lastCooldown = UserManager.Instance.User.GetDate("ScratcherEventDialogCooldown_"+activeEvent.Key);
            if (lastCooldown == null || Util.DaysSinceDate(lastCooldown.Value) >= 1)
            {
                ScratcherEventManager.Instance.OpenIntroDialog();
            }
        }
        else
        {
            ScratcherButton.gameObject.SetActive(false);
        }
    }
}
