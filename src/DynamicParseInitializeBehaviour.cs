using System;
using UnityEngine;

// This is a behaviour that can be added to a GameObject (within Unity) to dynamically
// initialize Parse.
//
// Parse ExecutionOrder must be manually edited to be after DynamicParseInitializeBehaviour. Otherwise,
// push data will have been lost.
//
// Edit -> Project Settings -> Script Execution Order
//
// Either add PushHandler, or manually hook into the -OnPushReceived- event, which
// provides a raw JSON string.
public class DynamicParseInitializeBehaviour : MonoBehaviour
{
  public const string PARSE_OBJECT_NAME = "ParseInitializeBehaviour";
  
  public bool Initialized { get; private set; }
  
  public event Action<string> OnPushReceived;

  /// <summary>
  /// Any failure while registering is only logged. Initialized becomes true either way.
  /// </summary>
  void Awake()
  {
    try {
      var jnc = new AndroidJavaClass("com.parse.ParsePushUnityHelper");
      jnc.CallStatic("registerGcm", null);
    } catch (Exception e) {
      Debug.LogException(e);
    }
    Initialized = true;
  }

  /// <summary>
  /// OnPushReceived stays null until someone subscribes, so a payload that arrives with no
  /// subscriber is dropped.
  /// </summary>
  public void OnPushNotificationReceived(string pushPayloadString)
  {
    if (OnPushReceived != null)
    {
      OnPushReceived(pushPayloadString);
    }
  }
  
  /// <summary>
  /// Hands the registration id to PushHandler as the device token.
  /// </summary>
  public void OnGcmRegistrationReceived(string registrationId) {
    PushHandler.Instance.DeviceToken = registrationId;
  }
}
