/*
 * An attribute with no members; it only marks the fields it is placed on.
 */
using UnityEngine;

public class ReadOnlyInEditorAttribute : PropertyAttribute
{
}
