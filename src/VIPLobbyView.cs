using UnityEngine;

public class VIPLobbyView : MonoBehaviour
{
}
