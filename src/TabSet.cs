using UnityEngine;

public class TabSet : MonoBehaviour
{
}
