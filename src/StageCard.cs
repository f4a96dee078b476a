using UnityEngine;

public class StageCard : MonoBehaviour
{
}
