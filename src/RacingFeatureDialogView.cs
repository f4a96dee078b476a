using UnityEngine;

public class RacingFeatureDialogView : MonoBehaviour
{
}
