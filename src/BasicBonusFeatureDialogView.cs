/*
 * Base dialog whose Unity Start hook runs the overridable InitBasicBonusFeature, which is empty
 * here.
 */
using UnityEngine;
using Engine;

public class BasicBonusFeatureDialogView : DialogView
{
    public BasicBonusFeatureDialogView() {}

    void Start()
    {
        this.InitBasicBonusFeature();
    }

    public virtual void InitBasicBonusFeature()
    {
    }
}
