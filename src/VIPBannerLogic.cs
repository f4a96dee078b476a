using UnityEngine;

public class VIPBannerLogic : MonoBehaviour
{
}
