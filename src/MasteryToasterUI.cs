using UnityEngine;

public class MasteryToasterUI : MonoBehaviour
{
}
