using UnityEngine;

public class LobbyWheel : MonoBehaviour
{
}
