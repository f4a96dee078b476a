/*
 * Swaps a sprite between two named images as a tk2d UI item is pressed and released: DefaultImage
 * is shown at start and on release, and OnDownImage while the item is held.
 */
using System;

public class ImageButton : UnityEngine.MonoBehaviour
{
  public tk2dUIItem ButtonObject;
  public tk2dSprite ImageSprite;
  public string DefaultImage;
  public string OnDownImage;

  public ImageButton()
  {
  }

  private void Start()
  {
    // The handlers are attached in Start, so ButtonObject and ImageSprite must already be assigned
    // by then.
    this.ButtonObject.OnRelease += new Action(this.OnRelease);
    this.ButtonObject.OnDown += new Action(this.OnDown);
    this.ImageSprite.SetSprite(this.DefaultImage);
  }

  private void OnRelease()
  {
    this.ImageSprite.SetSprite(this.DefaultImage);
  }

  private void OnDown()
  {
    this.ImageSprite.SetSprite(this.OnDownImage);
  }
}
