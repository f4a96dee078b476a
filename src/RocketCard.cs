/*
 * Drives one card's on-screen view: Populate copies a RocketCardModel's name, number, image and
 * rarity into the assigned tk2d text meshes and sprites, and derives the banner, background and
 * frame sprite names from the image name. GrayEffect dims the nine display parts to a fixed gray
 * and hides Effects, then later restores the stored colors and shows Effects again. Start runs
 * Setup only when all nine display fields are assigned. The star items and Effects are optional
 * and are checked where they are used.
 */
using System.Collections.Generic;
using UnityEngine;

public class RocketCard : MonoBehaviour {
    /// <summary>
    /// Fixed mid-gray used to dim every display part, and used again in StoreOriginalColorIfNotGray
    /// to recognise a part that is already dimmed.
    /// </summary>
    private static readonly Color GRAY = new Color(0.5f, 0.5f, 0.5f, 1);

    public tk2dTextMesh Title;
    public tk2dTextMesh CardNumber;
    public tk2dSprite Image;
    public tk2dSprite BannerLeft;
    public tk2dSprite BannerRight;
    public tk2dSprite BGLeft;
    public tk2dSprite BGRight;
    public tk2dSlicedSprite FrameLeft;
    public tk2dSlicedSprite FrameRight;
    public tk2dUIItem Star1;
    public tk2dUIItem Star2;
    public tk2dUIItem Star3;
    public tk2dUIItem Star4;
    public tk2dUIItem Star5;
    public GameObject Effects;

    private UILogic UI {
        get;
        set;
    }

    /// <summary>
    /// Nine colors in a fixed order: title, number, image, left and right banner, left and right
    /// background, left and right frame. The indices 0 to 8 in ApplyColor rely on this order.
    /// </summary>
    private List<Color> OriginalColors;

    void Start() {
        if (ValidateFields()) {
            Setup();
        }
    }

    private bool ValidateFields() {
        return Title != null &&
            CardNumber != null &&
            Image != null &&
            BannerLeft != null &&
            BannerRight != null &&
            BGLeft != null &&
            BGRight != null &&
            FrameLeft != null &&
            FrameRight != null;
    }

    public void Setup() {
        UI = Object.FindObjectOfType(typeof(UILogic)) as UILogic;
    }

    public void Populate(RocketCardModel rocketCard) {
        Title.text = rocketCard.Name;
        // Index is zero-based, so a card at Index 0 shows "#1".
        CardNumber.text = "#" + (rocketCard.Index + 1);
        Image.SetSprite(rocketCard.ImageName);

        // The sprite family is the part of ImageName before its first underscore, so an image
        // named "gold_ship" gives "card_banner_gold", "card_bg_gold" and "card_frame_gold". An
        // ImageName without an underscore makes IndexOf return -1, and Substring then throws.
        SetBackgroundSprites(rocketCard.ImageName.Substring(0, rocketCard.ImageName.IndexOf("_")));

        // Fields Star1 to Star5 are found by name through reflection. Only the one whose number
        // equals the card's Type stays active, and a Type outside 1 to 5 hides all of them.
        for (int i = 1; i <= 5; i++) {
            try {
                tk2dUIItem star = GetType().GetField("Star" + i).GetValue(this) as tk2dUIItem;
                if (star != null) {
                    star.gameObject.SetActive(i == rocketCard.Type);
                }
            } catch (System.Exception) {
                /* Failures while looking up a star field by reflection are ignored. */
            }
        }
    }

    public void GrayEffect(bool enable = true) {
        if (enable) {
            StoreOriginalColors();
            ApplyColor(true);

            if (Effects != null) {
                Effects.SetActive(false);
            }
        } else {
            ApplyColor();

            if (Effects != null) {
                Effects.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The first call captures all nine colors. Later calls overwrite an entry only when that part
    /// is not currently gray, so enabling the gray effect twice in a row keeps the true original
    /// color rather than recording gray.
    /// </summary>
    private void StoreOriginalColors() {
        if (OriginalColors == null) {
            OriginalColors = new List<Color>();

            OriginalColors.Add(Title.color);
            OriginalColors.Add(CardNumber.color);
            OriginalColors.Add(Image.color);
            OriginalColors.Add(BannerLeft.color);
            OriginalColors.Add(BannerRight.color);
            OriginalColors.Add(BGLeft.color);
            OriginalColors.Add(BGRight.color);
            OriginalColors.Add(FrameLeft.color);
            OriginalColors.Add(FrameRight.color);
        } else {
            /* In case you find yourself resetting the grayness repeatedly,
             * preserve the original color in OriginalColor */
            int indx = 0;
            /* Do not interpret original color if it is already gray */
            StoreOriginalColorIfNotGray(Title.color, indx++);
            StoreOriginalColorIfNotGray(CardNumber.color, indx++);
            StoreOriginalColorIfNotGray(Image.color, indx++);
            StoreOriginalColorIfNotGray(BannerLeft.color, indx++);
            StoreOriginalColorIfNotGray(BannerRight.color, indx++);
            StoreOriginalColorIfNotGray(BGLeft.color, indx++);
            StoreOriginalColorIfNotGray(BGRight.color, indx++);
            StoreOriginalColorIfNotGray(FrameLeft.color, indx++);
            StoreOriginalColorIfNotGray(FrameRight.color, indx++);
        }
    }

    private void StoreOriginalColorIfNotGray(Color color, int index) {
        if (color != GRAY) {
            OriginalColors[index] = color;
        }
    }

    private void ApplyColor(bool gray = false) {
        if (gray) {
            Title.color = GRAY;
            CardNumber.color = GRAY;
            Image.color = GRAY;
            BannerLeft.color = GRAY;
            BannerRight.color = GRAY;
            BGLeft.color = GRAY;
            BGRight.color = GRAY;
            FrameLeft.color = GRAY;
            FrameRight.color = GRAY;
        } else if (OriginalColors != null) {
            Title.color = OriginalColors[0];
            CardNumber.color = OriginalColors[1];
            Image.color = OriginalColors[2];
            BannerLeft.color = OriginalColors[3];
            BannerRight.color = OriginalColors[4];
            BGLeft.color = OriginalColors[5];
            BGRight.color = OriginalColors[6];
            FrameLeft.color = OriginalColors[7];
            FrameRight.color = OriginalColors[8];
        }
    }

    private void SetBackgroundSprites(string assetName) {
        string bannerName = "card_banner_" + assetName;
        BannerLeft.SetSprite(bannerName);
        BannerRight.SetSprite(bannerName);

        string bgName = "card_bg_" + assetName;
        BGLeft.SetSprite(bgName);
        BGRight.SetSprite(bgName);

        string frameName = "card_frame_" + assetName;
        FrameLeft.SetSprite(frameName);
        FrameRight.SetSprite(frameName);
    }
}
