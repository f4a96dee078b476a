/*
 * Drives the three optional particle systems of one light: it sets their start colour together and
 * emits a fixed burst count from whichever systems are assigned.
 */
using UnityEngine;

public class SingleLight : MonoBehaviour
{
    public ParticleSystem _glow;
    public ParticleSystem _lights;
    public ParticleSystem _shine;
    public int _glowEmit = 1;
    public int _lightsEmit = 10;
    public int _shineEmit = 3;
    [HideInInspector]
    public Transform _t;

    private void Awake()
    {
        // Awake runs during Instantiate for an active object, so the chain controllers can move _t
        // right after instantiating.
        this._t = this.transform;
    }

    public void SetColor(Color color)
    {
        if (_glow != null)
            this._glow.startColor = color;
        if (_lights != null)
            this._lights.startColor = color;
        if (_shine != null)
            this._shine.startColor = color;
    }

    public void EmitGlow()
    {
        if (_glow != null)
            this._glow.Emit(this._glowEmit);
    }

    public void EmitLights()
    {
        if (_lights != null)
            this._lights.Emit(this._lightsEmit);
    }

    public void EmitShine()
    {
        if (_shine != null)
            this._shine.Emit(this._shineEmit);
    }
}
