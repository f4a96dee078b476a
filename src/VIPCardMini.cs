using UnityEngine;

public class VIPCardMini : MonoBehaviour
{
}
