using UnityEngine;

public class DownloadableLobbyCard : MonoBehaviour
{
}
