/*
 * Base view for a toast. Populate copies a ToasterConfig into the optional text and sprite fields
 * and records the start and end positions that ToasterManager tweens between.
 */
using UnityEngine;
using Assets.SlotMachineLogic;

public class ToasterView :  MonoBehaviour
{
    public const string DiamondImage = "xp_diamond";
    public const string MachineLevelImage = "ui_machine_level";

    public tk2dTextMesh TitleText;
    public tk2dTextMesh DescriptionText;
    public tk2dSprite ImageSprite;

    public Vector3 StartPosition;
    public Vector3 EndPosition;
    
    public ToasterConfig Config;
    
    public virtual void Populate(ToasterConfig config)
    { 
        this.Config = config;

        // Unassigned fields and empty values are skipped, which leaves the prefab's own text or
        // sprite in place.
        if (this.TitleText && !string.IsNullOrEmpty(config.Title))
        {
            this.TitleText.text = config.Title;    
        }
        if (this.DescriptionText && !string.IsNullOrEmpty(config.Description))
        {
            this.DescriptionText.text = config.Description;
        }
        if (this.ImageSprite && !string.IsNullOrEmpty(config.Image))
        {
            this.ImageSprite.SetSprite(config.Image);
        }

        // ToasterManager slides the view back to this StartPosition when it retires the toast.
        this.StartPosition = config.StartPosition;
        this.EndPosition = config.EndPosition;
    }
    
    /// <summary>
    /// Called by ToasterManager just before it destroys the view's GameObject; subclasses can
    /// override it for cleanup.
    /// </summary>
    public virtual void Close()
    {
    }
}
