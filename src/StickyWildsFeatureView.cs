using UnityEngine;

public class StickyWildsFeatureView : MonoBehaviour
{
}
