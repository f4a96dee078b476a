/*
 * Lets the player step through a fixed list of bets with up and down buttons, and shows the
 * current amount. Awake checks the required scene references; if any is missing, Init later does
 * nothing. Init stores the bet list and optional formatter, wires both buttons and sets the start
 * index. Each press goes through TryIncrementBet, which refuses to leave the list's bounds.
 * UpdateDisplay then redraws the text and hides whichever button has no further bet in its
 * direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BetAmountView : MonoBehaviour {
  public tk2dUIItem     BetDownButton      = null;
  public tk2dUIItem     BetUpButton        = null;
  public tk2dUIItem     MaxBetButton       = null;
  public tk2dTextMesh   BetAmountTextMesh  = null;
  public GameObject     BetDownDisabled    = null;
  public GameObject     BetUpDisabled      = null;
    
  /// <summary>
  /// Set by Awake when a required reference is missing; Init then returns early, so the buttons are
  /// never wired.
  /// </summary>
  private bool          MissingUnityAssignment   = false;
  
  private Func<double, string> CustomBetFormatter { get; set; }
  private List<Engine.Bet>     BetAmounts         { get; set; }
  
  // Direction: left = negative, right = positive
  private int         BetIndex                            { get; set; }

  /// <summary>
  /// Throws when startingIndex is past the end of the list, but clamps a negative index to 0.
  /// </summary>
  public void Init( List<Engine.Bet> betAmounts, int startingIndex, Func<double, string> betFormatter = null ) {
    if ( MissingUnityAssignment ) {
      return;
    }
    
    BetAmounts = betAmounts;
    CustomBetFormatter = betFormatter;
    
    if (startingIndex >= betAmounts.Count ) {
      throw new System.Exception("Starting bet index is greater than the number of bets");
    }
    
    if ( startingIndex < 0 ) {
      startingIndex = 0;
    }
    
    BetUpButton.OnClick += OnBetUp;
    BetDownButton.OnClick += OnBetDown;
    BetIndex = startingIndex;
    
    UpdateDisplay();
  }
  
  public double GetCurrentBetAmount()
  {
    return BetAmounts[BetIndex].BetAmount;
  }
  
  void Awake() {
    if ( BetAmountTextMesh == null ) {
      Debug.LogError( "BetAmountTextMesh not populated for BetAmountView" );
      MissingUnityAssignment = true;
    }
    if ( BetUpButton == null ) {
      Debug.LogError( "BetUpButton not populated for BetAmountView" );
      MissingUnityAssignment = true;
    }
    if ( BetDownButton == null ) {
      Debug.LogError( "BetDownButton not populated for BetAmountView" );
      MissingUnityAssignment = true;
    }
    
  }
 
  void OnBetDown() {
    TryIncrementBet( -1 );
  }
  
  void OnBetUp() {
    TryIncrementBet( 1 );
  }
  
  private void TryIncrementBet( int direction )
  {
    // For example, with 3 bets at index 2, pressing up gives 3, which is ignored, so the index
    // stays at the last bet.
    int modifiedBetIndex = BetIndex + direction;
    if (modifiedBetIndex < 0 ||
        modifiedBetIndex >= BetAmounts.Count )
    {
        return;
    }
    
    BetIndex = modifiedBetIndex;
    UpdateDisplay();
  }
    
  private void UpdateDisplay() {
    FormatBetAmountDisplay( GetCurrentBetAmount() );
    // Up is allowed only below the last index and down only above 0; with a single bet, both are
    // hidden.
    AllowBetIncrease( BetIndex < BetAmounts.Count-1 );
    AllowBetDecrease( BetIndex > 0 );
  }
  
  private void FormatBetAmountDisplay( double amount ) {
    string formattedText = null;
    // With no formatter passed to Init, the amount is shown without decimals through
    // Util.CreditFormat.
    if ( CustomBetFormatter == null ) {
      formattedText = Util.CreditFormat( amount, false, false , Util.DecimalFormat.NoDecimals);
    } else {
      formattedText = CustomBetFormatter(amount);
    }
    BetAmountTextMesh.text = formattedText;
  }
  
  private void AllowBetIncrease( bool value ) {
    BetUpButton.gameObject.SetActive( value );
    if ( BetUpDisabled != null ) {
      BetUpDisabled.SetActive( !value );
    }
  }
  
  private void AllowBetDecrease( bool value ) {
    BetDownButton.gameObject.SetActive( value );
    if ( BetDownDisabled != null ) {
      BetDownDisabled.SetActive( !value );
    }
  }
  
  /// <summary>
  /// Disallowing hides both buttons; allowing recomputes them from the current index rather than
  /// simply showing both.
  /// </summary>
  public void AllowBetChanges( bool allowed ) {
    if ( !allowed ) {
      AllowBetIncrease( allowed );
      AllowBetDecrease( allowed );
    } else {
      UpdateDisplay();
    }
  }
}
