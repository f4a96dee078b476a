/*
 * Reveals newly dropped cards in two steps. Init stores the cards, the drop type and the
 * multi-drop flag, wires the buttons and marks the dialog as blocking. Open shows Pane1 and flies
 * the dialog in. The open button switches to Pane2, fills the card slots and shows either the
 * open-more button, for multi-drops, or the album and close buttons. The album button closes this
 * dialog and opens the album at the first card's collection.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class RocketCardGrantDialog : DialogView
{
    public tk2dUIItem Pane1;
    public tk2dUIItem Pane2;
    public RocketCard RocketCard1;
    public RocketCard RocketCard2;
    public RocketCard RocketCard3;
    public RocketCard RocketCard4;
    public RocketCard RocketCard5;
    public tk2dUIItem OpenButton;
    public tk2dUIItem OpenMoreButton;
    public tk2dUIItem AlbumButton;
    public tk2dUIItem CloseButton;

    protected List<RocketCardModel> Cards;
    protected RocketCardDropType DropType;
    protected bool MultiDrop;

    public void Init(List<RocketCardModel> cards, RocketCardDropType dropType, bool multipleDrop)
    {
        this.Cards = cards;
        this.DropType = dropType;
        this.MultiDrop = multipleDrop;

        this.SetListeners();

        this.blockingDialog = true;
    }

    public override void Open()
    {
        base.Open();
        this.PopulateView();
        // HOTween.From starts the dialog at z 600 and moves it to its current position after a
        // 0.5-second delay.
        HOTween.From(this.transform, 0.3f,  new TweenParms().Prop("localPosition", new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, 600f)).Delay(0.5f));
    }

    void SetListeners()
    {
        this.OpenButton.OnClick += OpenButton_OnClick;
        this.OpenMoreButton.OnClick += OpenMoreButton_OnClick;
        this.AlbumButton.OnClick += AlbumButton_OnClick;
        this.CloseButton.OnClick += CloseButton_OnClick;
    }

    void PopulateView()
    {
        this.PopulatePanes(true);
    }

    /// <summary>
    /// true shows only Pane1; false shows Pane2 and fills the cards and buttons.
    /// </summary>
    void PopulatePanes(bool paneActive = true)
    {
        this.Pane1.gameObject.SetActive(paneActive);
        this.Pane2.gameObject.SetActive(!paneActive);
        if (!paneActive)
        {
            this.PopulateCards();
            this.OpenMoreButton.gameObject.SetActive(this.MultiDrop);
            this.AlbumButton.gameObject.SetActive(!this.MultiDrop);
            this.CloseButton.gameObject.SetActive(!this.MultiDrop);
        }
    }

    void PopulateCards()
    {
        for (int i = 1; i <= 5; i++)
        {
            RocketCard card = this.GetType().GetField("RocketCard" + i).GetValue(this) as RocketCard;
            if (card != null)
            {
                // DropType.Value sets how many slots are used. Example: Value 3 fills slots 1 to 3
                // and hides slots 4 and 5. Cards needs at least that many entries, or the indexer
                // throws.
                if (i <= this.DropType.Value)
                {
                    card.gameObject.SetActive(true);
                    var cardModel = this.Cards[i - 1];
                    card.Populate(cardModel);
                }
                else
                {
                    card.gameObject.SetActive(false);
                }
            }
        }
    }
    
    void OpenButton_OnClick()
    {
        this.PopulatePanes(false);
    }

    void OpenMoreButton_OnClick()
    {
        // Only closes this dialog.
        this.Close();
    }

    void AlbumButton_OnClick()
    {
        this.Close();
        // Needs at least one card, since it reads the first card's album and collection names.
        RocketCardManager.Instance.ShowAlbum(this.Cards[0].Collection.Album.Name, this.Cards[0].Collection.Name);
    }

    void CloseButton_OnClick()
    {
        this.Close();
    }
}
