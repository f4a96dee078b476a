/*
 * Switches a list of payline GameObjects on or off, all at once or one by index, quietly skipping
 * a missing list or null entries.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NamedPrefab
{
  public string Name;
  public GameObject Prefab;
  public bool AlwaysShowOnLine = false;
}

public class SimplePaylines : MonoBehaviour
{
  public List<GameObject> Lines;

  void Start()
  {
  }

  public void ShowAllLines(bool value)
  {
    if(Lines == null)
    {
      return;
    }

    foreach(GameObject Line in Lines)
    {
      if(Line == null)
      {
        continue;
      }

      Line.SetActive(value);
    }
  }

  public void HideAllLines()
  {
    ShowAllLines(false);
  }

  /// <summary>
  /// Only activates the chosen line; others keep their state, so call HideAllLines first to show it
  /// alone.
  /// </summary>
  public void ShowLine(int index)
  {
    if(Lines == null)
    {
      return;
    }

    if(index >= Lines.Count || index < 0)
    {
      return;
    }

    if(Lines[index] == null)
    {
      return;
    }

    Lines[index].SetActive(true);
  }
}
