/*
 * Controls the lobby's high roller entry. The button is shown only for users in an experiment
 * group above A who have a high roller config, and it turns blue once the first config's unlock
 * resource is owned. A credits-changed listener adds unlock resources as the balance reaches each
 * config's threshold. Clicking an unlocked button plays a transition prefab and, three seconds
 * later, sends the lobby to the first config's slot; a locked click shows the credit requirement
 * instead.
 */
using UnityEngine;
using Engine;
using System.Linq;
using HOTween = Holoville.HOTween.HOTween;
using System.Collections.Generic;

public class HighRollerLobbyLogic : MonoBehaviour
{
    public tk2dUIItem HighRollerButton;
    public Transform TransitionParent;
    public GameObject MapContent;

    private UILogic UI { get; set; }
    private LobbyBaseBehaviour Lobby { get; set; }

    private bool TransitioningToHighRoller = false;

    void Start()
    {
        UI = FindObjectOfType<UILogic>();
        Lobby = GetComponent<LobbyBaseBehaviour>();

        if (UserManager.Instance.GetExperiment("HighRoller") > ExperimentTestGroup.A)
        {
            // Only the first config drives the button here; later configs are unlocked by the
            // credits listener but not read by this component otherwise.
            var highRollerTier1 = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();

            var hasConfig = highRollerTier1 != null;

            HighRollerButton.gameObject.SetActive(hasConfig);

            if (highRollerTier1 != null && UserManager.Instance.User.Resources.ContainsKey(highRollerTier1.GetUnlockKey()))
            {
                HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
            }
        }
        else
        {
            HighRollerButton.gameObject.SetActive(false);
        }

        HighRollerButton.OnClick += HighRollerButton_OnClick;
        UserManager.Instance.User.OnCreditsChanged += User_OnCreditsChanged;
    }

    void OnDestroy()
    {
        HighRollerButton.OnClick -= HighRollerButton_OnClick;
        UserManager.Instance.User.OnCreditsChanged -= User_OnCreditsChanged;
    }

    private void User_OnCreditsChanged(double oldValue, double newValue)
    {
        var user = UserManager.Instance.User;

        foreach(var highRoller in user.LastBundleConfig.HighRollerConfigs)
        {
            var key = highRoller.GetUnlockKey();

            // Unlocking is one-way, since this code never removes a key. A config needing
            // 1,000,000 unlocks when the balance moves from 900,000 to 1,000,000.
            if(user.Resources.ContainsKey(key) == false && user.Credits >= highRoller.CreditAmount)
            {
                user.Resources.Add(key, new Resource { Name = key, Count = 1 });
                HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
            }
        }
    }

    void HighRollerButton_OnClick()
    {
        var highRollerTier1 = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();

        if (highRollerTier1 == null)
        {
            // A click with no config at all throws instead of showing a dialog.
            throw new System.NotImplementedException("Missing High Roller config in Bundles.bytes in HighRoller Tab");
        }

        if (UserManager.Instance.User.Resources.ContainsKey(highRollerTier1.GetUnlockKey()))
        {
            BeginHighRollerTransition();
        }
        else
        {
            var title = string.Format(GameStrings.HighRollerRequirementText, Util.CreditFormat(highRollerTier1.CreditAmount));
            UI.ShowGenericTextDialog(title, allowCancel: true);
        }
    }

    //This handles the transition and stat logging
    private void BeginHighRollerTransition()
    {
        // Ignores repeated clicks until EndHighRollerTransition clears the flag.
        if (TransitioningToHighRoller)
            return;

        TransitioningToHighRoller = true;

        StatsManager.Instance.LogEvent("HighRollerEnterClick", new Dictionary<string, object>
        {
            { "whichLobby", UserManager.Instance.User.CurrentLobby }
        });

        var transitionPrefab = Resources.Load("HighRollerTransition") as GameObject;
        var go = Instantiate(transitionPrefab) as GameObject;
        go.transform.parent = TransitionParent;
        var cameraTransitionType = go.GetComponent<CameraTransitionType>();

        if (cameraTransitionType != null && cameraTransitionType.TransitionType == "FlyUp" && MapContent != null)
        {
            var destination = MapContent.transform.localPosition;

            // For a FlyUp transition the map slides 1500 units down over 4 seconds, and this tween
            // is still running when the 3 second Invoke fires.
            destination.y -= 1500;

            HOTween.To(MapContent.transform, 4f, new Holoville.HOTween.TweenParms().Prop("localPosition", destination));
        }

        // Invoke calls the method by its name string, so renaming EndHighRollerTransition means
        // this call no longer reaches it.
        Invoke("EndHighRollerTransition", 3);
    }

    //Start of actual high roller path. When this is called, the lobby machines are still validated!!!
    //This step allows us to unload high roller assets and re-load lobby assets
    private void EndHighRollerTransition()
    {
        TransitioningToHighRoller = false;

        var card = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();

        // Uses the first config again, the same one the click checked for its unlock key.
        Lobby.TransitionToSlot(card.Id);
    }
}
