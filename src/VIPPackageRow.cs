using UnityEngine;

public class VIPPackageRow : MonoBehaviour
{
}
