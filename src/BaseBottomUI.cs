/*
 * All text goes through SetText, which skips unassigned meshes and calls Commit so that the tk2d
 * mesh rebuilds with the new text. InitOverrideUI is meant to run first. It stores the machine UI
 * and the default info text, records the challenge bar's full size that SetChallengeProgress
 * scales from, and starts with the challenge and daily-challenge parts hidden. The empty virtual
 * hooks for the win box, credit animations and win animation leave those to subclasses. The
 * abstract members supply a machine's own scale, position and win-animation support.
 */
using System;
using UnityEngine;

// A machine's own bottom bar, laid over the machine UI: it shows the bet, win, info text, spin button art and challenge progress that the machine UI hands it.
public abstract class BaseBottomUI : MonoBehaviour
{
	public tk2dTextMesh BetDisplay;
	public tk2dTextMesh WinDisplay;
	public tk2dTextMesh InfoText;
	public tk2dSprite SpinButtonIconArt;
	public tk2dSprite SpinButtonIconArtAutospin;

	public GameObject ChallengeUI;
	public tk2dSlicedSprite ChallengeProgressBar;
	public tk2dSlicedSprite ChallengeProgressGlow;
	public tk2dTextMesh ChallengeProgressText;
	public tk2dTextMesh ChallengeMinBetText;
	public GameObject DailyChallengeContainer;
	public tk2dTextMesh DailyChallengeText;
	public tk2dTextMesh DailyChallengeMinBet;

	public string m_defaultInfoDesc;

	/// <summary>
	/// Stays zero until InitOverrideUI runs with a bar assigned. While it is zero,
	/// SetChallengeProgress leaves the bar's size alone.
	/// </summary>
	private Vector2 challengeBarSize;

	public BaseMachineSpecificUI BaseUI { get; protected set; }

	public virtual void ResetLastWinBox()
	{
	}

	public virtual void LastWinBoxWinnings()
	{
	}

	public virtual void LastWinBoxLastPaid()
	{
	}

	public virtual void EnterSecondaryMachineUpdateWinBoxLabel()
	{
	}

	public virtual void ExitSecondaryMachineUpdateWinBoxLabel()
	{
	}

	// The spin button shows its autospin art while autospinning; the bar keeps showing the bet the machine UI passes.
	public virtual void SetSpinButtonState(string state, string freeSpinText = "", double bet = 0)
	{
		if (SpinButtonIconArt != null)
		{
			// Exactly one of the two icons is active, depending on whether state equals the
			// autospin constant.
			SpinButtonIconArt.gameObject.SetActive(state != BaseMachineSpecificUI.SPIN_BUTTON_STATE_AUTOSPIN);
		}
		if (SpinButtonIconArtAutospin != null)
		{
			SpinButtonIconArtAutospin.gameObject.SetActive(state == BaseMachineSpecificUI.SPIN_BUTTON_STATE_AUTOSPIN);
		}
		// The bet text is rewritten on every call, so a call that omits bet shows 0 formatted.
		UpdateBetDisplay(Util.CreditFormat(bet, false, false));
	}

	public virtual void StartUpdateCreditsAnimations(double amount, bool isSecondaryMachine)
	{
	}

	public virtual void InitOverrideUI(BaseMachineSpecificUI baseUI, string infoText, GenericMachineBuilder builder = null)
	{
		BaseUI = baseUI;
		m_defaultInfoDesc = infoText;
		UpdateInfoText(infoText);
		// baseUI is dereferenced here, so it must not be null.
		UpdateBetDisplay(Util.CreditFormat(baseUI.Bet, false, false));
		if (ChallengeProgressBar != null)
		{
			// The width is read before any progress shrinks the bar. Calling InitOverrideUI again
			// after progress was set would record the shrunk width.
			challengeBarSize = ChallengeProgressBar.dimensions;
		}
		ShowChallengeUI(false);
		HideDailyChallenges();
	}

	public virtual void StopUpdateCreditsAnimations()
	{
	}

	public abstract bool HasSpecificMachineScale();

	public abstract Vector3 GetSpecificMachineScale(SimpleMachineRoot.ScaleOptions scales);

	public abstract Vector3 GetSpecificMachinePosition(SimpleMachineRoot.ScaleOptions scales);

	public abstract bool HasSpecificWinAnimation();

	public virtual void AddWinAnimationToQueue(SimpleMachineView view, MachineOperationQueue queue, float pauseTime)
	{
	}

	public virtual void UpdateBetDisplay(string text)
	{
		SetText(BetDisplay, text);
	}

	public virtual void UpdateWinDisplay(string text)
	{
		SetText(WinDisplay, text);
	}

	public void UpdateInfoText(string text)
	{
		SetText(InfoText, text);
	}

	public void ShowChallengeUI(bool show)
	{
		if (ChallengeUI != null)
		{
			ChallengeUI.SetActive(show);
		}
	}

	// An eligible bet shows the progress bar; otherwise the minimum bet it takes.
	public void ShowChallengeProgress(bool eligible, double minBet)
	{
		if (ChallengeProgressBar != null)
		{
			ChallengeProgressBar.gameObject.SetActive(eligible);
		}
		if (ChallengeProgressText != null)
		{
			ChallengeProgressText.gameObject.SetActive(eligible);
		}
		if (ChallengeMinBetText != null)
		{
			ChallengeMinBetText.gameObject.SetActive(!eligible);
			// N0 gives a grouped whole number: a minBet of 25000 reads "MIN BET: 25,000" in
			// cultures that group with commas.
			ChallengeMinBetText.text = eligible ? string.Empty : string.Format("MIN BET: {0:N0}", minBet);
		}
	}

	public void SetChallengeProgress(float percent)
	{
		// Progress outside 0 to 1 is clamped. For example, 0.456 sets the bar to 45.6% of its full
		// width and the text to floor(45.6) = "45%", while 1.3 shows a full bar and "100%".
		percent = Mathf.Clamp01(percent);
		if (ChallengeProgressBar != null && challengeBarSize.x > 0f)
		{
			ChallengeProgressBar.dimensions = new Vector2(challengeBarSize.x * percent, challengeBarSize.y);
			if (ChallengeProgressGlow != null)
			{
				// The glow is kept the same size as the bar.
				ChallengeProgressGlow.dimensions = ChallengeProgressBar.dimensions;
			}
		}
		SetText(ChallengeProgressText, string.Format("{0:N0}%", Math.Floor(percent * 100f)));
	}

	public void SetChallengeGlowAlpha(float alpha)
	{
		if (ChallengeProgressGlow != null)
		{
			Color c = ChallengeProgressGlow.color;
			// Only the alpha changes; the glow keeps its color.
			ChallengeProgressGlow.color = new Color(c.r, c.g, c.b, alpha);
		}
	}

	public void UpdateDailyChallenges(int completed, int total)
	{
		if (DailyChallengeContainer != null)
		{
			DailyChallengeContainer.SetActive(true);
		}
		// Shows the container and a count such as 2 of 5 as "2/5".
		SetText(DailyChallengeText, completed + "/" + total);
	}

	public void HideDailyChallenges()
	{
		if (DailyChallengeContainer != null)
		{
			DailyChallengeContainer.SetActive(false);
		}
	}

	public void UpdateDailyMinBetText(string text)
	{
		SetText(DailyChallengeMinBet, text);
	}

	private static void SetText(tk2dTextMesh mesh, string text)
	{
		if (mesh != null)
		{
			mesh.text = text;
			mesh.Commit();
		}
	}
}
