/*
 * Shows a raffle win result. Init reads the raffle data stored under the "Raffle" key of the
 * event's round data, puts the raffle total, the count of winnings and the formatted win amount
 * into the three text meshes, wires the OK button to Close and plays the bonus-end sound. Closing
 * runs the base close and then the callback given to Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class MachineEventWinDialog : MachineEventsBaseDialog
{
	public const string PREFAB_NAME = "MachineEventWinDialog";
	
	public tk2dSprite BackgroundLeft;
	public tk2dSprite BackgroundRight;
	public tk2dSprite Logo;
	public tk2dSprite Graphic;
	public tk2dSprite InfoA;
	public tk2dSprite InfoB;
	public tk2dSprite Win;
	public tk2dSprite WinDividerTop;
	public tk2dSprite WinDividerBottom;
	
	public tk2dUIItem OkButton;

	public tk2dTextMesh InfoAText;
	public tk2dTextMesh InfoBText;
	public tk2dTextMesh WinText;
	
	private System.Action OnClose;	
	
	/// <summary>
	/// The round data must hold a RaffleEventTrigger.RaffleData under "Raffle". A missing key
	/// throws KeyNotFoundException.
	/// </summary>
	public void Init(MachineEvent machineEvent, double winAmount, System.Action onClose)
	{
		OnClose = onClose;
		Dictionary<string, object> data = machineEvent.RoundData();
		RaffleEventTrigger.RaffleData raffleData = (RaffleEventTrigger.RaffleData) data["Raffle"];
		
		// String Data Chunks
		string stringA = raffleData.Total.ToString();
		string stringB = raffleData.Winnings.Count.ToString();
		
		// Configure each element
		ConfigureText(stringA, stringB, string.Format("{0:N0}", winAmount));
		ConfigureButtons();

		machineEvent.PlaySound(MachineEventSound.BONUS_END);
			

	}

	void ConfigureImages(string backgroundAsset, string logoAsset, string graphicAsset, string infoAAsset, string infoBAsset, string winAsset, string dividerAsset)
	{
		// Configure Artwork
		Logo.SetSprite(logoAsset);
		Graphic.SetSprite(graphicAsset);
		BackgroundRight.SetSprite(backgroundAsset);
		BackgroundLeft.SetSprite(backgroundAsset);
		InfoA.SetSprite(infoAAsset);
		InfoB.SetSprite(infoBAsset);
		Win.SetSprite(winAsset);
		WinDividerTop.SetSprite(dividerAsset);
		WinDividerBottom.SetSprite(dividerAsset);
	}

	void ConfigureText(string infoAText, string infoBText, string winText)
	{
		// Link Text Buffers
		InfoAText.text = infoAText;
		InfoBText.text = infoBText;
		WinText.text = winText;
	}

	void ConfigureButtons()
	{
		// Link button events
		OkButton.OnClick += Close;
	}
	
    /// <summary>
    /// The Init callback runs only after the base close has run, and it is skipped while null.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (OnClose != null)
            OnClose();
    }
}
