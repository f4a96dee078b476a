/*
 * Refreshes the active machine event's top or bottom panel, keyed on whether the user's current
 * bet is valid for the event. The top panel shows the count and round status, grays its sprites on
 * an ineligible bet and pulses once every trigger of the round has fired; the bottom only toggles
 * its eligible and ineligible objects.
 */
using Holoville.HOTween;
using UnityEngine;

public partial class ClassicMachineSpecificUI
{
	private void UpdateMachineEventUI(bool top)
	{
		if (ActiveMachineEvent == null || MachineEventTop == null || MachineEventBottom == null)
		{
			return;
		}
		bool eligible = ActiveMachineEvent.IsValidBet(UserManager.Instance.User.BetAmount);
		if (top)
		{
			MachineEventTopResourceText.text = ActiveMachineEvent.ResourceCount.ToString();
			MachineEventTopMessageText.text = ActiveMachineEvent.RoundStatus();
			foreach (tk2dBaseSprite sprite in new tk2dBaseSprite[] { MachineEventTopResourceImage, MachineEventTopIcon, MachineEventTopMessageImage, MachineEventTopFrame })
			{
				if (sprite != null)
				{
					// Each sprite's first-seen colour is kept by instance ID so graying can be
					// undone later.
					if (!MachineEventTopOriginalColors.ContainsKey(sprite.GetInstanceID()))
					{
						MachineEventTopOriginalColors[sprite.GetInstanceID()] = sprite.color;
					}
					sprite.color = eligible ? MachineEventTopOriginalColors[sprite.GetInstanceID()] : GRAY;
				}
			}
			bool ready = eligible && ActiveMachineEvent.Metadata.AllTriggersFired(ActiveMachineEvent.CheckRound());
			// The pulse is built once; it loops forever, scaling to 110% and back over 0.4 s each
			// way. When no longer ready it is killed and the original scale restored.
			if (ready && MachineEventReadyTween == null)
			{
				MachineEventTopOriginalScale = MachineEventTop.transform.localScale;
				MachineEventReadyTween = new Sequence(new SequenceParms().Loops(-1));
				MachineEventReadyTween.Append(HOTween.To(MachineEventTop.transform, 0.4f, new TweenParms().Prop("localScale", MachineEventTopOriginalScale * 1.1f)));
				MachineEventReadyTween.Append(HOTween.To(MachineEventTop.transform, 0.4f, new TweenParms().Prop("localScale", MachineEventTopOriginalScale)));
				MachineEventReadyTween.Play();
			}
			else if (!ready && MachineEventReadyTween != null)
			{
				MachineEventReadyTween.Kill();
				MachineEventReadyTween = null;
				MachineEventTop.transform.localScale = MachineEventTopOriginalScale;
			}
		}
		else
		{
			MachineEventBottomEligible.gameObject.SetActive(eligible);
			MachineEventBottomIneligible.gameObject.SetActive(!eligible);
		}
	}
}
