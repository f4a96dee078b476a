using UnityEngine;

public class WildBurstFeatureView : MonoBehaviour
{
}
