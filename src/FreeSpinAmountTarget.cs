/*
 * Shows the user's free spin count, read once at start, optionally through a format string.
 */
using UnityEngine;

public class FreeSpinAmountTarget : MonoBehaviour {
  public tk2dTextMesh Text              = null;
  public string       FormattedMessage  = null;
  
  void Start() {
    if ( UserManager.Instance.User.Resources.ContainsKey("FreeSpin") ) {
      SetAmount( UserManager.Instance.User.GetResource( "FreeSpin" ).Count );
    }
  }
  
  public void SetAmount( double amount ) {
    if ( Text == null ) {
      return;
    }
  
    if ( string.IsNullOrEmpty( FormattedMessage ) ) {
      // The amount is truncated to an int, so 2.9 shows as 2; FormattedMessage receives it as
      // argument {0}.
      Text.text = ((int)amount).ToString();
    } else {
      Text.text = string.Format( FormattedMessage, (int)amount );
    }
  }
}
