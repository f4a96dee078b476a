using UnityEngine;

public class BGManager : MonoBehaviour
{
}
