using UnityEngine;

public class MachineLockDialog : DialogView
{
    public tk2dSlicedSprite Background;
    public tk2dTextMesh TitleText;
    public tk2dTextMesh BodyText;
    public tk2dUIItem ActionButton;

    private System.Action ClickAction;
    private bool CloseOnAction;

    private float DefaultWidth = 583f;
    private float DefaultHeight = 250f;
    private float TitleOffset = 20f;
    private float PaddingHeight = 150f; // 75f for title, and 75f for button

    void Start()
    {
        ActionButton.OnClick += ActionButton_Click;
    }

    /// <summary>
    /// Positions shift from their current values, so each call moves title, body and button again.
    /// </summary>
    public void Init(string text)
    {
        float defaultPadding = PaddingHeight;
        float calculatedPadding = 0;
        // Measured before the new text is set, so the difference below is how much the body grew.
        float initialBodyTextHeight = BodyText.GetComponent<Renderer>().bounds.size.y;

        // Calculate padding for title offset
        BodyText.text = text;
        calculatedPadding += TitleOffset;

        // Commit all changes before getting height metrics
        TitleText.Commit();
        // Both meshes must be committed before reading bounds, or the bounds still describe the
        // old text.
        BodyText.Commit();

        // We're going to "normalize" the background scale to a multiplier of itself, to get the bounds in smaller numbers to make our life a little easier.
        Vector2 initialBackgroundDimensions = new Vector2(100, 100);
        Background.dimensions = initialBackgroundDimensions;

        // Get the multiplier for width
        float initialWidth = Background.GetComponent<Renderer>().bounds.size.x;
        float widthMultiplier = initialBackgroundDimensions.x / initialWidth;

        // Get the multiplier for height
        float initialHeight = Background.GetComponent<Renderer>().bounds.size.y;
        // With 100x100 dimensions, if the sprite renders 2 world units tall the multiplier is 50.
        float heightMultiplier = initialBackgroundDimensions.y / initialHeight;

        // Get the rest of the padding needed
        float titleTextHeight = TitleText.GetComponent<Renderer>().bounds.size.y;
        float bodyTextHeight = BodyText.GetComponent<Renderer>().bounds.size.y;
        float textPaddings = (titleTextHeight + bodyTextHeight) * heightMultiplier;

        // E.g. 150 + 20 + (0.5 + 1.5) * 50 = 270 units tall.
        float heightPadding = defaultPadding + calculatedPadding + textPaddings;
        float totalHeight = heightPadding;

        // Now scale the height
        Vector2 calculatedBackgroundDimensions = new Vector2(
            DefaultWidth,
            totalHeight);

        Background.dimensions = calculatedBackgroundDimensions;

        // Half the body growth plus the title height, in world units; dividing by lossyScale.y
        // below makes it local.
        float bodyTextXOffset = (bodyTextHeight - initialBodyTextHeight) * 0.5f + titleTextHeight;
        float buttonTitleXOffset = (bodyTextHeight - initialBodyTextHeight) * 0.5f + titleTextHeight;

        TitleText.transform.localPosition = new Vector3(TitleText.transform.localPosition.x,
            TitleText.transform.localPosition.y + (buttonTitleXOffset * (1 / TitleText.transform.lossyScale.y)),
            TitleText.transform.localPosition.z);
        BodyText.transform.localPosition = new Vector3(BodyText.transform.localPosition.x,
            BodyText.transform.localPosition.y - calculatedPadding,
            BodyText.transform.localPosition.z);
        ActionButton.transform.localPosition = new Vector3(ActionButton.transform.localPosition.x,
            ActionButton.transform.localPosition.y - (bodyTextXOffset * (1 / ActionButton.transform.lossyScale.y)),
            ActionButton.transform.localPosition.z);
    }

    private void ActionButton_Click()
    {
        // Triggers the action and closes the dialog if asked
        this.Trigger(ClickAction, true, true);
    }

    private void Trigger(System.Action action, bool actionClick, bool close = true)
    {
        // Closes before the action runs; ClickAction is cleared so a repeated click invokes
        // nothing.
        if (close)
            Close();
        if (action != null)
            action();
        
        ClickAction = null;
    }
}
