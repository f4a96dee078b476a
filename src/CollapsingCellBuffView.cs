/*
 * An empty Unity component with no members of its own.
 */
using UnityEngine;

public class CollapsingCellBuffView : MonoBehaviour
{
}
