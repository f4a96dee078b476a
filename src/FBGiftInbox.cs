using UnityEngine;

public class FBGiftInbox : MonoBehaviour
{
}
