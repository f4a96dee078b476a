/*
 * Runs one purchase from start to finish as a dialog that polls a PurchaseAttempt until it leaves
 * the Processing state. Init stores the package and options. Start then hides the child dialogs
 * and launches the TryPurchase coroutine, which shows a waiting message and records purchase
 * totals on completion. It then branches to ShowSuccess or ShowError. Success either shows a
 * celebration and refreshes lobby and machine UI, or closes at once. Closing goes through
 * OnCloseInternal and the overridden Close, which trigger follow-up offers and callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SlotMachineLogic;
using UnityEngine;

namespace Assets.Payments
{
	public class PurchaseExecutor : DialogView
	{
		/// <summary>
		/// Used for waiting, error and fallback success messages; every use is null-checked, so it
		/// is optional.
		/// </summary>
		public PurchaseMessageDialog MessageDialog;
		public PurchaseCelebrationDialog CelebrationDialog;
		/// <summary>
		/// Chosen instead of CelebrationDialog when marquee rewards are enabled and linked; may be
		/// left unassigned.
		/// </summary>
		public PurchaseCelebrationDialog MarqueeCelebrationDialog;
		
		public System.Action OnSuccess { get; set; }
		public System.Action OnError { get; set; }
		public System.Action OnClose { get; set; }
		
		private PurchasePackage m_package;
		public tk2dTextMesh SweepstakesEntries;

        private string m_source;
        private string m_detail;
        private bool m_showCelebration;

		/// <summary>
		/// Must run before Unity calls Start, because Start reads the stored package, source and
		/// detail to begin the purchase.
		/// </summary>
		public void Init(PurchasePackage package, string source, string detail = "", bool showCelebration = true)
		{
			m_package = package;
		    m_source = source;
		    m_detail = detail;
            m_showCelebration = showCelebration;
		}
		
		private void Start()
		{
			MessageDialog.gameObject.SetActive(false);
			
			CelebrationDialog.gameObject.SetActive(false);
            if (MarqueeCelebrationDialog != null)
            {
                MarqueeCelebrationDialog.gameObject.SetActive(false);
            }

			// The coroutine is hosted on UnityRunner rather than this component.
			UnityRunner.Instance.StartCoroutine(TryPurchase(m_package, m_source, m_detail));
		}
		
		/// <summary>
		/// Polls the attempt once per frame with yield null until some other code moves its State
		/// off Processing.
		/// </summary>
		private IEnumerator TryPurchase(PurchasePackage package, string source, string detail)
		{
			PurchaseAttempt attempt = PlatformConstants.PurchaseManager.Purchase(package, source, detail);

			ShowWaiting(attempt);

		    // After 30 seconds the error dialog is shown once, and timedOut stops it from
		    // repeating. The loop still keeps waiting, so an attempt that finishes late can still
		    // reach ShowSuccess or ShowError.
		    DateTime timeout = DateTime.UtcNow + TimeSpan.FromSeconds(30.0);
		    bool timedOut = false;


		    while (attempt.State == PurchaseAttempt.PurchaseState.Processing)
		    {
		        if (DateTime.UtcNow >= timeout && !timedOut)
		        {
		            ShowError(attempt);
		            timedOut = true;
		        }

		        yield return null;
		    }

			if (attempt.State == PurchaseAttempt.PurchaseState.Complete)
			{
				// LargestPurchase only grows: with a stored 999 and a price of 499 it stays 999.
				// LastPurchase is always overwritten.
				if (package.Price > UserManager.Instance.User.GetResource("LargestPurchase").Count)
				{
					UserManager.Instance.User.GetResource("LargestPurchase").Count = package.Price;
				}
                UserManager.Instance.User.GetResource("LastPurchase").Count = package.Price;

                if (RTTournamentManager.Instance.IsConnected)
                {
                    RTTournamentManager.Instance.Rejoin();
                }
				ShowSuccess(attempt);
			}
			else
			{
				ShowError(attempt);
			}
		}

		/// <summary>
		/// The attempt argument is not used; only the shared message dialog switches to its waiting
		/// view.
		/// </summary>
		public void ShowWaiting(PurchaseAttempt attempt)
		{
			if (MessageDialog != null)
			{
				MessageDialog.ShowWaiting();
			}
		}

		public void ShowSuccess(PurchaseAttempt attempt)
		{
			UILogic lobby = UnityEngine.Object.FindObjectOfType<UILogic>();
			// Either lookup may find nothing. PUIL is null-checked, but lobby is dereferenced
			// below without a check.
			PurchaseUILogic PUIL = UnityEngine.Object.FindObjectOfType<PurchaseUILogic>();

			// We want to keep special deal disabled from now on.
			UserManager.Instance.User.SetDate("SpecialDealEnd", DateTime.UtcNow);
		    if (PUIL != null)
		    {
		        PUIL.ToggleBuyButtons(false);
		    }

            // The queue is copied with ToList before any dialog is closed, so the loop walks a
            // fixed snapshot.
            List<DialogView> queuedDialogs = lobby.DialogManager.GetQueuedDialogs().ToList();
            for (int i = 0; i < queuedDialogs.Count; i++)
            {
                if (queuedDialogs[i] is SpecialDealDialog)
                {
                    queuedDialogs[i].Close();
                }
            }
            

            // With celebration turned off, the dialog closes immediately, so OnClose fires before
            // OnSuccess.
            if (m_showCelebration)
            {
                PurchaseCelebrationDialog celebration;
                if (MarqueeRewardsManager.Instance.IsFeatureEnabled() && MarqueeRewardsManager.Instance.IsLinked())
                {
                    celebration = MarqueeCelebrationDialog;
                }
                else
                {
                    celebration = CelebrationDialog;
                }

                // If neither celebration dialog is assigned, the message dialog's success view is
                // used instead. If that is missing too, no close handler is attached.
                if (celebration != null)
                {
                    if (MessageDialog != null)
                    {
                        MessageDialog.gameObject.SetActive(false);
                    }

                    celebration.gameObject.SetActive(true);

                    celebration.SetData(attempt.Package);
                    // Closing the celebration routes through OnCloseInternal, which runs the
                    // credit-based follow-ups and OnClose.
                    celebration.CloseButton.OnClick += OnCloseInternal;
                }
                else if (MessageDialog != null)
                {
                    MessageDialog.ShowSuccess();
                    MessageDialog.CloseButton.OnClick += OnCloseInternal;
                }

                if(SweepstakesEntries != null && SweepstakesMananger.Instance.GetActiveSweepstakesOrNull() != null)
                {
                    SweepstakesEntries.text = SweepstakesMananger.Instance.GetSweepstakesEntriesForPrice(attempt.Package.Price).ToString();
                }


                PiggyBankLobbyLogic pblogic = UnityEngine.Object.FindObjectOfType<PiggyBankLobbyLogic>();

                // The piggy bank display is refreshed only when that object exists and the
                // experiment value is exactly 1.
                if (pblogic != null && UserManager.Instance.GetExperiment("PiggyBank") == 1)
                {
                    pblogic.UpdateCurrentPiggyBank();
                    pblogic.UpdateCoinStack();
                }
                
                // Update secondary resource if needed (used for reward gallery and chip gallery).
                if (lobby.CurrentSlotMachineUI != null)
                {
                    lobby.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
                    if (lobby.CurrentSlotMachineUI is HourlyMachineSpecificUI)
                    {
                        (lobby.CurrentSlotMachineUI as HourlyMachineSpecificUI).UpdateResources();
                    }
                    else if (lobby.CurrentSlotMachineUI is MissionMachineSpecificUI)
                    {
                        (lobby.CurrentSlotMachineUI as MissionMachineSpecificUI).UpdateSecondaryResource();
                    }
                }

                LobbyMissionLogic l = UnityEngine.Object.FindObjectOfType<LobbyMissionLogic>();

                if (l != null)
                {
                    l.UpdateSecondaryResource();
                }

                // Play roll up sound
			    SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);
			    SlotsAudioManager.Instance.Play(Resources.Load("Audio/PayoutSound") as AudioClip);
            }
            else
            {
                OnCloseInternal();
            }
			
			if (OnSuccess != null)
			{
				OnSuccess();
			}

		    // Runs on both branches, after OnSuccess.
		    ChallengeManager.Instance.UpdatePurchaseChallenge(lobby, UserManager.Instance.User, true);
		}

	    /// <summary>
	    /// Closes first. Only packages that grant Credits greater than zero schedule
	    /// purchase-success notifications and look for a success-triggered special offer. OnClose
	    /// is raised last.
	    /// </summary>
	    private void OnCloseInternal()
	    {
			Close();

			if (m_package.GetGrantValue("Credits") > 0d)
			{
				TriggerParams triggerParams = new TriggerParams();
				IncentiveManager.Instance.ScheduleTriggeredNotifications<BuyPageSuccessTrigger, TriggerParams>(triggerParams);
				
				// Check for special offers
				SpecialOffer offer = SpecialOfferManager.Instance.GetActiveOffer<BuyPageSuccessTrigger, TriggerParams>(new TriggerParams());
				if (offer != null)
				{
					UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(offer));
				}
			}
			
			if (OnClose != null)
			{
				OnClose();
			}
	    }

	    /// <summary>
	    /// Refreshes VIP data and, if the user holds any PurchaseSweetenerToken, notifies the lobby
	    /// before the base dialog closes.
	    /// </summary>
	    public override void Close()
	    {
            UserManager.Instance.UpdateVIPData();
            UILogic lobby = UnityEngine.Object.FindObjectOfType<UILogic>();
            if (UserManager.Instance.User.GetResource("PurchaseSweetenerToken").Count > 0)
            {
                lobby.OnPurchaseSweetener(false);
            }
            base.Close();
        }

		/// <summary>
		/// With a message dialog, closing and OnError wait until its close button is clicked.
		/// Without one, both happen right away.
		/// </summary>
		private void ShowError(PurchaseAttempt attempt)
		{
			if (MessageDialog != null)
			{
				MessageDialog.ShowError(attempt.Package.PlatformId);
				MessageDialog.CloseButton.OnClick += () =>
				{
					// Unity's overloaded null check skips Close if this object has already been
					// destroyed by the time the button is clicked.
					if (gameObject != null)
					{
						Close();
					}

					if (OnError != null)
					{
						OnError();
					}
				};
			}
			else
			{
				Close();
				if (OnError != null)
				{
					OnError();
				}
			}
            
			// If it was not a sub auto-deduction failure, check for special offer.
			SpecialOffer offer = SpecialOfferManager.Instance.GetActiveOffer<BuyPageCancelTrigger, TriggerParams>(new TriggerParams());
			// The cancel-trigger offer lookup runs on every error path, including the timeout call
			// from TryPurchase.
			if (offer != null && !m_package.Name.Contains("auto"))
			{
				UnityRunner.Instance.StartCoroutine(SpecialOfferDialog.LoadSpecialOfferDialog(offer));
			}
		}
	}
	
}
