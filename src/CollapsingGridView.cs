using UnityEngine;

public class CollapsingGridView : MonoBehaviour
{
}
