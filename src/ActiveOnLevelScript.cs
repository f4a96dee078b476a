/*
 * At start, activates its object only once the user's level reaches Level; Invert shows it only
 * below that level.
 */
using UnityEngine;

public class ActiveOnLevelScript : MonoBehaviour
{
  public int Level      = 0;
  public bool Invert    = false;
  
  // Use this for initialization
  void Start ()
  {
    bool activeSetting = UserManager.Instance.User.Level.LevelNum >= Level;
    if ( Invert ) {
      activeSetting = !activeSetting;
    }
    gameObject.SetActive( activeSetting );
  }
}
