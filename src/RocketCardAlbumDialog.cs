/*
 * Pages through the card collections of one album for one user. Init stores the user and album,
 * starts at collection 0, wires the buttons, draws the view and logs a view event. Each arrow
 * click or JumpToCollection call changes CurrentCollectionIndex and then calls PopulateView, which
 * redraws the image, the arrows, the card slots and the completion text. The info button closes
 * the album and asks RocketCardManager to show the tutorial.
 */
using System;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class RocketCardAlbumDialog : DialogView
{
    public tk2dSprite CollectionImage;
    public tk2dSlicedSprite CollectionTextFrame;
    public tk2dSlicedSprite CollectionBackground;
    public tk2dUIItem CloseButton;
    public tk2dUIItem InfoButton;
    public tk2dUIItem LeftButton;
    public tk2dUIItem RightButton;
    public RocketCard RocketCard1;
    public RocketCard RocketCard2;
    public RocketCard RocketCard3;
    public RocketCard RocketCard4;
    public RocketCard RocketCard5;
    public RocketCard RocketCard6;
    public RocketCard RocketCard7;
    public RocketCard RocketCard8;
    public RocketCard RocketCard9;
    public RocketCard RocketCard10;
    public tk2dTextMesh CollectionText;
    public tk2dUIItem CompletedTag;

    protected User User;
    protected RocketCardAlbum Album;
    protected int CurrentCollectionIndex;

    /// <summary>
    /// Must run before any button handler or JumpToCollection call, since they read Album.
    /// </summary>
    public void Init(User user, RocketCardAlbum album)
    {
        this.User = user;
        this.Album = album;
        this.CurrentCollectionIndex = 0;

        this.SetListeners();
        this.PopulateView();

        StatsManager.Instance.LogEvent("RocketCardAlbumDialogView", new Dictionary<string, object>
            {
                { "Album", this.Album.Name }
            });
    }

    public void JumpToCollection(string collection)
    {
        // FindIndex gives -1 when no collection has that name, so an unknown name leaves the view
        // unchanged.
        int index = this.Album.Collections.FindIndex(c => c.Name == collection);
        if (index >= 0 && index < this.Album.Collections.Count)
        {
            this.CurrentCollectionIndex = index;
            this.PopulateView();
        }
    }

    void SetListeners()
    {
        this.LeftButton.OnClick += LeftButton_OnClick;
        this.RightButton.OnClick += RightButton_OnClick;
        this.CloseButton.OnClick += CloseButton_OnClick;
        this.InfoButton.OnClick += InfoButton_OnClick;
    }

    void PopulateView()
    {
        // If the album has no collections, this indexer throws.
        RocketCardCollection collection = this.Album.Collections[this.CurrentCollectionIndex];

        this.PopulateImages(collection);
        this.PopulateButtons();
        this.PopulateCards(collection);
        this.PopulateOther(collection);
    }

    void PopulateImages(RocketCardCollection collection)
    {
        this.CollectionImage.SetSprite(collection.ImageName);
    }

    void PopulateButtons()
    {
        // Example: with 3 collections, index 0 hides Left and shows Right, and index 2 shows Left
        // and hides Right.
        this.LeftButton.gameObject.SetActive(this.CurrentCollectionIndex > 0);
        this.RightButton.gameObject.SetActive(this.CurrentCollectionIndex < this.Album.Collections.Count - 1);
    }

    void PopulateCards(RocketCardCollection collection)
    {
        // Card i goes to the field named RocketCard plus i, found by reflection. With more than
        // ten cards GetField returns null and the GetValue call throws. Slots past the card count
        // are left as they were.
        for (int i = 1; i <= collection.Cards.Count; i++)
        {
            RocketCard card = this.GetType().GetField("RocketCard" + i).GetValue(this) as RocketCard;
            if (card != null)
            {
                var cardModel = collection.Cards[i-1];
                card.Populate(cardModel);
                // Cards the user has not collected are grayed out.
                card.GrayEffect(!cardModel.HasUserCollected(this.User));
            }
        }
    }

    void PopulateOther(RocketCardCollection collection)
    {
        // The completed tag is optional in the prefab, so it is only toggled when assigned.
        if (this.CompletedTag != null)
        {
            this.CompletedTag.gameObject.SetActive(collection.HasUserCollected(this.User));
        }

        // The n0 format adds group separators, for example 1500000 becomes "1,500,000" in an
        // English culture.
        this.CollectionText.text = "Complete this set to earn "
            + $"{collection.CompletionBonus:n0}" +
            " BONUS CREDITS! Collect as many FORTUNE CARDS until the event ends on NOVEMBER 30TH. Good Luck!";
    }
    
    void LeftButton_OnClick()
    {
        // Checked again here so a click cannot move the index out of range, even though the arrow
        // is hidden at the ends.
        if (this.CurrentCollectionIndex > 0)
        {
            this.CurrentCollectionIndex -= 1;
            this.PopulateView();
        }
    }

    void RightButton_OnClick()
    {
        if (this.CurrentCollectionIndex < this.Album.Collections.Count - 1)
        {
            this.CurrentCollectionIndex += 1;
            this.PopulateView();
        }
    }

    void CloseButton_OnClick()
    {
        this.Close();
    }

    void InfoButton_OnClick()
    {
        // The album is closed before the tutorial is requested.
        this.Close();
        RocketCardManager.Instance.ShowFTUE(false);
    }
}
