/*
 * Builds a scrollable help page for a slot machine from its paytable layout. Rows are stacked
 * downward under Content: separators, text rows with an icon, and symbol rows whose text lists
 * that symbol's payouts. Rows tied to an experiment appear only when the user's variant matches.
 * Closing the dialog, which the play button does, raises OnPlayClicked after the base close.
 */
using Engine;
using System;
using UnityEngine;

public class HelpDialog : DialogView
{
    public LoadingPanelEntry LoadingPanelEntryPrefab;
    public GameObject LoadingPanelSeperatorPrefab;
    public GameObject Content;
    public tk2dUIScrollableArea Scroll;
    public tk2dUIItem PlayButton;

    public event Action OnPlayClicked;

    private void Start()
    {
        // The play button only closes the dialog; the OnPlayClicked event is raised from inside
        // Close.
        PlayButton.OnClick += Close;
    }

    public override void Close()
    {
        base.Close();
        // Fires on any close, not just a play button click.
        if(OnPlayClicked != null)
            OnPlayClicked();
    }

    public void BuildDialog(SlotConfig config, tk2dSpriteCollectionData spriteSource)
    {
        if(config.PaytableLayout != null)
        {
            // y is the local top of the next row. A separator takes 20 units and a text or symbol
            // row takes 70.
            float y = 70;
            int count = 0;
            
            foreach(PaytableEntry entry in config.PaytableLayout)
            {       
                // Entries with no experiment are always shown. Otherwise the user's variant for
                // that experiment must equal entry.Variant.
                if((string.IsNullOrEmpty(entry.Experiment)) || (UserManager.Instance.GetExperiment(entry.Experiment) == entry.Variant))
                {
                    float imagerow = 0;
                    float scroller = 1;
                    int imagemax = 1;
                    int imagemin = 1;

                    switch(entry.Type)
                    {
                        // Separators are not counted, so they add nothing to the scroll length
                        // computed at the end.
                        case "Seperator":
                            y -= 10;
                            GameObject SeperatorEntry = GameObject.Instantiate(LoadingPanelSeperatorPrefab);
                            SeperatorEntry.transform.parent = Content.transform;
                            SeperatorEntry.transform.localPosition = new Vector3(127,y,-5);
                            y -= 10;
                            break;
                        case "Text":
                            LoadingPanelEntry loading = GameObject.Instantiate(LoadingPanelEntryPrefab);
                            string text = entry.Text ?? string.Empty;
                            loading.Text.text = text;
                            loading.Text.Commit();

                            string iconname = entry.Image;
                            // An image of the form "name:min:max" shows one horizontal slice of a
                            // sprite cut into max equal slices, counted from the top starting at
                            // 1.
                            if(entry.Image.Contains(":"))
                            {
                                string[] tokens = entry.Image.Split(':');
                                iconname = tokens[0];
                                imagemin = Convert.ToInt32(tokens[1]);
                                imagemax = Convert.ToInt32(tokens[2]);
                                scroller = 1f / imagemax;
                                // For "icon:2:3", scroller is 1/3 and imagerow is 1 - 2/3 = 1/3,
                                // so the clip keeps the middle third.
                                imagerow = 1 - scroller * imagemin;
                                loading.Sprite.SetSprite(spriteSource,iconname);

                                // Uses the full sprite height h before clipping to move the chosen
                                // slice onto the row's centre. For min 1 of max 3 the offset is
                                // -h/2 + h/6 = -h/3, so the top slice drops to the middle.
                                loading.Sprite.transform.localPosition = new Vector3(loading.Sprite.transform.localPosition.x,loading.Sprite.transform.localPosition.y - loading.Sprite.GetBounds().size.y/2f + loading.Sprite.GetBounds().size.y/imagemax * (imagemin - 0.5f),loading.Sprite.transform.localPosition.z);
                            }
                            else
                            {
                                loading.Sprite.SetSprite(spriteSource,iconname);
                            }
                            // Without a colon, imagerow 0 and scroller 1 keep the whole sprite.
                            loading.Sprite.ClipRect = new Rect(0,imagerow,1,1 * scroller);

                            // Scales so that the larger of the width and the visible slice height
                            // becomes 7.5000005.
                            float ratio = 7.5000005f / loading.Sprite.GetBounds().size.x;

                            if(loading.Sprite.GetBounds().size.y * scroller > loading.Sprite.GetBounds().size.x)
                            {
                                ratio = 7.5000005f / (loading.Sprite.GetBounds().size.y * scroller);
                            }

                            loading.Sprite.scale = new Vector3(ratio,ratio,ratio);

                            loading.transform.parent = Content.transform;
                            loading.transform.localPosition = new Vector3(133,y,-5);
                            y-=70;
                            count += 1;
                            break;
                        case "Symbol":
                            LoadingPanelEntry entry2 = GameObject.Instantiate(LoadingPanelEntryPrefab);
                            entry2.Text.text = GenerateSymbolText(entry.Symbol, config);
                            entry2.Text.Commit();
                            string iconname2 = entry.Image;

                            if(entry.Image.Contains(":"))
                            {
                                string[] tokens = entry.Image.Split(':');
                                iconname2 = tokens[0];
                                imagemin = Convert.ToInt32(tokens[1]);
                                imagemax = Convert.ToInt32(tokens[2]);
                                scroller = 1f / imagemax;
                                imagerow = 1 - scroller * imagemin;

                                entry2.Sprite.SetSprite(spriteSource,iconname2);
                                entry2.Sprite.transform.localPosition = new Vector3(entry2.Sprite.transform.localPosition.x,entry2.Sprite.transform.localPosition.y - entry2.Sprite.GetBounds().size.y/2 + entry2.Sprite.GetBounds().size.y/imagemax * (imagemin - 0.5f),entry2.Sprite.transform.localPosition.z);
                            }
                            else
                            {
                                entry2.Sprite.SetSprite(spriteSource,iconname2);
                            }

                            entry2.Sprite.ClipRect = new Rect(0,imagerow,1,1 * scroller);

                            float ratio2 = 7.5000005f / entry2.Sprite.GetBounds().size.x;

                            if(entry2.Sprite.GetBounds().size.y * scroller > entry2.Sprite.GetBounds().size.x)
                            {
                                ratio2 = 7.5000005f / (entry2.Sprite.GetBounds().size.y * scroller);
                            }
                            entry2.Sprite.scale = new Vector3(ratio2,ratio2,ratio2);
                            entry2.transform.parent = Content.transform;
                            entry2.transform.localPosition = new Vector3(133,y,-5);
                            y-=70;
                            count += 1;
                            break;

                    }
                }
            }
            
            // Scroll length allows 100 units for each text or symbol row.
            Scroll.ContentLength = count * 100;
        }
    }

    /// <summary>
    /// Builds one line per payout of the given symbol, in the order the payouts are listed, as
    /// "count x = amount". The amount is multiplied and then formatted by CreditFormat. It returns
    /// an empty string when the symbol is null or has no payouts.
    /// </summary>
    public string GenerateSymbolText(Symbol symbol, SlotConfig slot)
    {
        if(symbol == null) 
            return string.Empty;

        string output = string.Empty;
        int charCount = 0;

        double helpDialogMultiplier = slot.HelpDialogMultiplier;
        // A multiplier of zero or below falls back to 10. For example, a payout of 5 for 3 symbols
        // becomes "3x = " followed by the formatted 50.
        if(helpDialogMultiplier <= 0) 
            helpDialogMultiplier = 10;

        foreach(Payout payout in slot.Payouts)
        {
            if(payout.Symbol == symbol)
            {
                if(charCount > 0) 
                    output += "\n";

                output += payout.Count + "x = " + (payout.Amount * helpDialogMultiplier).CreditFormat();
                charCount++;
            }
        }
        
        return output;
    }
}
