/*
 * Destroys its whole GameObject _delay seconds after Start runs.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour
{
    public float _delay = 1f;

    private void Start()
    {
        Destroy(this.gameObject, this._delay);
    }
}
