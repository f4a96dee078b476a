using UnityEngine;

public class MultiStateImageButton : MonoBehaviour
{
}
