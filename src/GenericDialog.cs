/*
 * Lays out a message box with a title, a body and either one action button or a left/right pair,
 * plus an optional X button. Each Init overload chooses which buttons are visible, stores the
 * callbacks and calls InitInternal. InitInternal resizes the background to fit the committed text
 * and moves the title, the X button and the buttons by how much the body height changed. Every
 * click goes through Trigger, which closes the dialog first when asked and then runs the callback.
 */
using UnityEngine;
using System;
using Engine;

public class GenericDialog : DialogView
{
    public tk2dSlicedSprite  Background;
    public tk2dTextMesh      TitleText;
    public tk2dTextMesh      BodyText;
    public tk2dUIItem        ActionButton;
    public tk2dUIItem        LeftButton;
    public tk2dUIItem        RightButton;
    public tk2dUIItem        XButton;

    /// <summary>
    /// Callbacks are added with +=, so each Init call adds to what earlier calls stored.
    /// </summary>
    Action ClickAction;
    Action ClickLeft;
    Action ClickRight;

    /// <summary>
    /// Shared by all three buttons; when false, clicking runs the callback but leaves the dialog
    /// open.
    /// </summary>
    bool CloseOnAction;
    /// <summary>
    /// Width in sliced-sprite dimension units; InitInternal only changes the height.
    /// </summary>
    float DefaultWidth = 580;

    /// <summary>
    /// A value of 0 set in the inspector is replaced by 20 in InitInternal.
    /// </summary>
    public float TitleOffset;
    /// <summary>
    /// A value of 0 set in the inspector is replaced by 150 in InitInternal.
    /// </summary>
    public float PaddingHeight;
    
    void Start()
    {
        XButton.OnClick += XButton_Click;
        ActionButton.OnClick += ActionButton_Click;
        LeftButton.OnClick += LeftButton_Click;
        RightButton.OnClick += RightButton_Click;
    }

    /// <summary>
    /// Single-button form. It hides the left and right buttons and shows the X button only when
    /// showXButton is true.
    /// </summary>
    public void Init(string title, string text, Action onAction, bool showXButton = false, bool closeOnAction = true)
    {
        if(LeftButton != null && LeftButton.gameObject != null)
            LeftButton.gameObject.SetActive(false);
        if(RightButton != null && RightButton.gameObject != null)
            RightButton.gameObject.SetActive(false);

        InitInternal(title, text);

        if(onAction != null)
            ClickAction += onAction;

        XButton.gameObject.SetActive(showXButton);

        CloseOnAction = closeOnAction;
    }

    /// <summary>
    /// Two-choice form. It shows the left and right buttons with the given labels and hides the X
    /// and action buttons. A null label keeps the label text the prefab already has.
    /// </summary>
    public void Init(string title, string text, Action leftOption, Action rightOption, string leftLabel="OK", string rightLabel="Close", bool closeOnAction = true)
    {
        if(LeftButton != null && LeftButton.gameObject != null)
        {
            LeftButton.gameObject.SetActive(true);
            var LeftLabel = LeftButton.gameObject.GetComponentInChildren<tk2dTextMesh>();
            if(LeftLabel != null && leftLabel != null)
                LeftLabel.text = leftLabel;
        }
            
        if(RightButton != null && RightButton.gameObject != null)
        {
            RightButton.gameObject.SetActive(true);
            var RightLabel = RightButton.gameObject.GetComponentInChildren<tk2dTextMesh>();
            if(RightLabel != null && rightLabel != null)
                RightLabel.text = rightLabel;
        }

        if(XButton != null && XButton.gameObject != null)
            XButton.gameObject.SetActive(false);
        if(ActionButton != null && ActionButton.gameObject != null)
            ActionButton.gameObject.SetActive(false);

        InitInternal(title, text);
        
        if(leftOption != null)
            ClickLeft += leftOption;

        if(rightOption != null)
            ClickRight += rightOption;

        CloseOnAction = closeOnAction;
    }

    /// <summary>
    /// Sizes the background to fit the new text and shifts the widgets around the body, which stays
    /// in place.
    /// </summary>
    void InitInternal(string title, string text)
    {
        if(TitleOffset == 0) 
            TitleOffset = 20;
        if(PaddingHeight == 0) 
            PaddingHeight = 150;
        
        // Measured before the new text is set, so that later lines can compute how much the body
        // grew or shrank.
        float bodytextHeight = BodyText.GetComponent<Renderer>().bounds.size.y;

        float ybuffer = 0;
        // A non-empty title adds TitleOffset to the height and pushes the body down by the same
        // amount.
        if(title != string.Empty)
            ybuffer += TitleOffset;

        TitleText.text = title;
        BodyText.text = text;
        // Commit rebuilds the meshes now, so the renderer bounds read below reflect the new text.
        TitleText.Commit();
        BodyText.Commit();
        
        // Sets a known 100x100 size and reads its rendered height to get a ratio from world units
        // to dimension units. If 100 units render 2 world units tall, scaling is 50.
        Background.dimensions = new Vector2(100, 100);
        float originalHeight = Background.GetComponent<Renderer>().bounds.size.y;
        float scaling = 100 / originalHeight;

        float titleHeight = TitleText.GetComponent<Renderer>().bounds.size.y;
        float bodyHeight = BodyText.GetComponent<Renderer>().bounds.size.y;
        // Example with scaling 50, a title 0.4 tall, a body 1.0 tall, padding 150 and a title
        // buffer of 20: (0.4 + 1.0) * 50 + 150 + 20 = 240.
        float newHeight = (titleHeight + bodyHeight) * scaling + PaddingHeight + ybuffer;
        Background.dimensions = new Vector2(DefaultWidth, newHeight);

        // Half the change in body height plus the title height. The title and X button move up by
        // this amount and the buttons move down by it.
        float titledelta = (bodyHeight-bodytextHeight)/ 2 + titleHeight;
        float buttondelta = (bodyHeight-bodytextHeight)/ 2 + titleHeight;
        
        // Dividing by the world y scale turns the world-space delta into a local offset.
        TitleText.transform.localPosition = new Vector3(TitleText.transform.localPosition.x ,TitleText.transform.localPosition.y + titledelta * (1 / TitleText.transform.lossyScale.y), TitleText.transform.localPosition.z);
        BodyText.transform.localPosition = new Vector3(BodyText.transform.localPosition.x ,BodyText.transform.localPosition.y - ybuffer, BodyText.transform.localPosition.z);
        XButton.transform.localPosition = new Vector3(XButton.transform.localPosition.x, XButton.transform.localPosition.y + titledelta * (1 / XButton.transform.lossyScale.y), XButton.transform.localPosition.z);

        if(ActionButton != null && ActionButton.gameObject != null)
            ActionButton.transform.localPosition = new Vector3(ActionButton.transform.localPosition.x, ActionButton.transform.localPosition.y - buttondelta * (1 / ActionButton.transform.lossyScale.y), ActionButton.transform.localPosition.z);
        if(LeftButton != null && LeftButton.gameObject != null)
            LeftButton.transform.localPosition = new Vector3(LeftButton.transform.localPosition.x, LeftButton.transform.localPosition.y - buttondelta * (1 / LeftButton.transform.lossyScale.y), LeftButton.transform.localPosition.z);
        if(RightButton != null && RightButton.gameObject != null)
            RightButton.transform.localPosition = new Vector3(RightButton.transform.localPosition.x, RightButton.transform.localPosition.y - buttondelta * (1 / RightButton.transform.lossyScale.y), RightButton.transform.localPosition.z);
    }

    void XButton_Click()
    {
        Trigger();
    }

    void ActionButton_Click()
    {
        Trigger(ClickAction, CloseOnAction);
    }

    void LeftButton_Click()
    {
        Trigger(ClickLeft, CloseOnAction);
    }

    void RightButton_Click()
    {
        Trigger(ClickRight, CloseOnAction);
    }

    /// <summary>
    /// Closes before running the callback, so a callback that opens another dialog does so after
    /// this one has closed. With no arguments, as the X button uses it, it only closes.
    /// </summary>
    void Trigger(Action action=null, bool close = true)
    {
        if(close)
            Close();
        
        if(action != null)
            action();
    }
}
