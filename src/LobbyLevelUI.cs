/*
 * Shows the level number for an experience value. Setting Exp stores the value, writes the
 * computed level to Numbers and commits the mesh.
 */
using UnityEngine;

public class LobbyLevelUI : MonoBehaviour
{
  public tk2dTextMesh Numbers;

  private double exp;
  public double Exp 
  { 
    get 
    {
      return exp;
    }
    set
    {
      exp = value;
      Engine.LevelWithPercentage levelAndPercent = Engine.GameConfig.Instance.CalculateLevelForExp(value);

      Numbers.text = levelAndPercent.Level.LevelNum.ToString();
      Numbers.Commit();
    }
  }
}
