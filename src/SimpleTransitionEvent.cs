/*
 * Marks a spawned transition prefab with an event name that the transition step passes to its
 * OnEvent callback.
 */
using UnityEngine;

public class SimpleTransitionEvent : MonoBehaviour
{
    public string EventName;

}
