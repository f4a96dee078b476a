/*
 * Unity base component for bonus-feature overlays: Init stores the raw config list, and subclasses
 * fill in the empty update, fill and reset hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicFeatureUI : MonoBehaviour
{
    public List<object> Data;

    public virtual void Init(List<object> data)
    {
        Data = data;
    }

    public virtual void UpdateUI()
    {
    }

    public virtual void FillNext()
    {
    }

    public virtual void Reset()
    {
    }
}
