/*
 * Keeps one scene-surviving push component, reachable through Instance, that records push activity
 * as stats events. Init attaches to the scene object named ParseInitializeBehaviour so that each
 * push arriving while the game runs is logged with the stored DeviceToken and the user's variant
 * of the PushNotifs experiment. RecordStatsPushRegistered logs the same pair under its own event
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class PushHandler : MonoBehaviour {

    public static PushHandler Instance { get; private set; }

    /// <summary>
    /// Experiment key shared with PushData, which compares its ExperimentVariant against the user's
    /// value for this key.
    /// </summary>
    public const string PUSH_EXPERIMENT = "PushNotifs";

    protected string deviceToken;
    public string DeviceToken {
        get { return deviceToken; }
        set {
            this.deviceToken = value;
        }
    }

    public event Action OnPushDataReceived;

    void Awake() {
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    public void Init() {
        // Find returns null when no object has this name, so Init must run after that object
        // exists in the scene.
        GameObject parse = GameObject.Find("ParseInitializeBehaviour");
        parse.GetComponent<DynamicParseInitializeBehaviour>().OnPushReceived += (payloadString) => {
            Debug.Log("Received push notif! args: " + payloadString);
            StatsManager.Instance.LogEvent("pushReceivedWhileActive", new Dictionary<string, object>() {
                { "token", DeviceToken },
                { "variant", UserManager.Instance.GetExperiment(PUSH_EXPERIMENT) }
            });
        };
    }

    void OnApplicationPause(bool isPausing) {
    }

    public void RecordStatsPushRegistered() {
        StatsManager.Instance.LogEvent("pushRegistered", new Dictionary<string, object>() {
            { "token", DeviceToken },
            { "variant", UserManager.Instance.GetExperiment(PUSH_EXPERIMENT) }
        });
    }

    private void ClearBadgeCounter() {
        
    }

    private IEnumerator RetryBadgeCounter ( ) {
        // wait a second and try again
        yield return new WaitForSeconds(1);
        Debug.Log("Retrying ClearBadgeCounter...");
        ClearBadgeCounter();
    }
}
