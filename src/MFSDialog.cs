using UnityEngine;

public class MFSDialog : MonoBehaviour
{
}
