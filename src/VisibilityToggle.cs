using UnityEngine;

/// <summary>
/// Shows only the Toggles object at the index given to State and hides the rest. An index past the
/// end only logs a warning and leaves visibility as it was. Start applies InitialState unless State
/// has already been set.
/// </summary>
public class VisibilityToggle : MonoBehaviour
{
    public GameObject[] Toggles;
    public int InitialState;

    private bool StateChanged = false;
    private int CurrentState;

    public int State
    {
        set
        {
            CurrentState = value;
            StateChanged = true;
            if ( CurrentState < Toggles.Length )
            {
                for ( var i = 0; i < Toggles.Length; i++ )
                {
                    Toggles[i].SetActive( i == CurrentState );
                }
            }
            else
            {
                Debug.LogWarning( string.Format( "Visibility Toggle on {0} exceeded definitions", gameObject.name ) );
            }
        }
    }

    private void Start()
    {
        if ( !StateChanged )
        {
            State = InitialState;
        }
    }
}
