/*
 * Runs a pachinko bonus: each tap on the play area drops a ball from a limited supply, balls
 * bounce off pegs, and landing in a bucket asks the bonus machine for a reward added to the credit
 * or experience totals. One random peg carries a multiplier of 2 that passes to the first plain
 * ball touching it, then moves to another random peg. Reset prepares a round and leaves it not
 * ready; Init sets bet and ball count, fills the bucket labels and makes it ready. Dropping the
 * last ball starts a 20 s timeout, and the round completes once every ball lands or the timeout
 * expires the rest.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Engine;
using Holoville.HOTween.Plugins.Core;

/// <summary>
/// Pachinko bonus view.
/// </summary>
public class PachinkoBonusView : BonusView, IPachinkoBonusView
{
    public PachinkoBall BallPrefab;

	/// <summary>
	/// The buckets.
	/// </summary>
	public List<PachinkoBucket> Buckets;

	/// <summary>
	/// _balls remaining.
	/// </summary>
	public tk2dTextMesh BallText;

    /// <summary>
	/// The _experience.
	/// </summary>
	public tk2dTextMesh ExpText;

    /// <summary>
    /// text for credits won.
    /// </summary>
    public tk2dTextMesh CreditsText;

	public List<PachinkoPeg> Pegs;

    /// <summary>
    /// The tutorial pane.
    /// </summary>
    public GameObject TutorialPane;

    public event Action<PachinkoReward> OnReward;

    public event Action OnComplete;

    protected PachinkoConfig Config;
    protected PachinkoBonusMachine Machine;

    /// <summary>
    /// Balls dropped but not yet landed or expired; the round ends when this is empty and no balls
    /// remain.
    /// </summary>
    private List<PachinkoBall> BallsInPlay;
    private double betAmount;
    private int ballsRemaining;
    private double creditsWon;
    private double expWon;
    /// <summary>
    /// False between Reset and Init, so no ball can drop before the bucket values are set.
    /// </summary>
    private bool ready;

    /// <summary>
    /// Running tweens of the displayed totals, kept so a new win can kill the old tween before
    /// starting one toward the new total.
    /// </summary>
    private Tweener creditTween;
    private Tweener expTween;

    /// <summary>
    /// Values currently shown on screen, which lag the real totals while a tween runs.
    /// </summary>
    private double displayCreditsWon;
    private double displayExpWon;

    

    private void Start()
    {
        BallsInPlay = new List<PachinkoBall>();
        // Replaces any inspector list with every PachinkoPeg in the scene. Reset runs before
        // Config and Machine exist, which works because Reset uses neither.
        Pegs = new List<PachinkoPeg>();
        Pegs.AddRange(GameObject.FindObjectsOfType<PachinkoPeg>());
        betAmount = 1;
        Reset();
        TextAsset data = ConfigAsset;
        Stream ms = new MemoryStream(data.bytes);
        Config = new PachinkoConfig(ms);
        Machine = new PachinkoBonusMachine(Config);
        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);
        SetRandomPegMultiplier();
    }

    /// <summary>
    /// Sets the random peg multiplier.
    /// </summary>
    private void SetRandomPegMultiplier() 
    {
        // Integer Range excludes the upper bound, so any peg can be chosen, including one that
        // just gave its multiplier away.
        Pegs[UnityEngine.Random.Range(0, Pegs.Count)].SetMultiplierValue(2);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        bool touchEnded = false;
        Vector2 touchPos = Vector2.zero;
        // A finished touch or a left mouse release both count as a tap; the mouse position wins if
        // both happen in one frame.
        if (Input.touches.Length > 0) 
        {
            Touch touch = Input.touches[0];
            touchEnded = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            touchPos = touch.position;
        }
        if (Input.GetMouseButtonUp(0)) 
        {
            touchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            touchEnded = true;
        }
        if (touchEnded)
        {
            Ray ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(touchPos);
            RaycastHit hit;
            // Only a hit on a 3D collider on layer 8 drops a ball, at the hit point.
            if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
            {
                return;
            }
            if (hit.collider.gameObject.layer != 8) 
            {
                return;
            }
            DropBall(hit.point);
        }
    }
    /// <summary>
    /// Updates the ball text.
    /// </summary>
    public void UpdateBallText() 
    {
        BallText.text = ballsRemaining.ToString();
        BallText.Commit();
    }
	public void DropBall(Vector3 clickPos)
	{
        // While the tutorial is showing, the first tap only dismisses it; after that a drop needs
        // a ball left and a finished Init.
        if (TutorialPane.activeInHierarchy)
            TutorialPane.SetActive(false);
        else if (ballsRemaining > 0 && ready)
		{
			// The ball keeps the tap's x and z but always starts at height 600, and is given this
			// view so it can report hits.
			PachinkoBall tempBall = Instantiate(BallPrefab, new Vector3(clickPos.x, 600f, clickPos.z), Quaternion.identity) as PachinkoBall;
			tempBall.View = this;
			ballsRemaining--;
            BallsInPlay.Add(tempBall);
            UpdateBallText();
            if (ballsRemaining <= 0)
            {
                // Started by name so RemoveBall can stop it by name.
                StartCoroutine("EndOfGameExpiration");
            }
		}
	}
    /// <summary>
    /// Pegs the hit.
    /// </summary>
    /// <param name="ball">Ball.</param>
    /// <param name="peg">Peg.</param>
	public void PegHit(PachinkoBall ball, PachinkoPeg peg) 
	{
        PachinkoHitSound sound = peg.gameObject.GetComponent<PachinkoHitSound>();
        // Only a plain ball takes the multiplier; the peg goes back to 1, a new peg is picked, and
        // the hit plays in its special form.
        if (peg.Multiplier > 1 && ball.Multiplier <= 1)
        {
            ball.setMultiplier(peg.Multiplier);
            peg.SetMultiplierValue(1);
            SetRandomPegMultiplier();
            peg.Hit(true);
            if (sound != null)
                sound.Hit(true);
        }
        else
        {
            peg.Hit();
            if (sound != null)
                sound.Hit();
        }
    }
    /// <summary>
    /// Buckets the hit.
    /// </summary>
    /// <param name="ball">Ball.</param>
    /// <param name="bucket">Bucket.</param>
	public void BucketHit(PachinkoBall ball, PachinkoBucketArea bucket) 
	{
        // The reward comes from the machine using bet, the ball's multiplier and the bucket name.
        // The "BigWin" bucket is hit with isSmall set and then hidden, so it pays once until Reset
        // reactivates it.
        PachinkoReward reward = Machine.LandInBucket(betAmount, ball.Multiplier, bucket.BucketName, UserManager.Instance.User);
        bool isSmall = false;
        if (bucket.BucketName == "BigWin")
            isSmall = true;
        bucket.Bucket.Hit(isSmall, reward.Reward.Name, ball.Multiplier > 1);
        if (bucket.BucketName == "BigWin")
            bucket.Bucket.gameObject.SetActive(false);
        PachinkoHitSound sound = bucket.gameObject.GetComponent<PachinkoHitSound>();
        if (sound != null)
            sound.Hit();
        // The ball is removed before the totals change, so for the last ball the completion
        // animation may already start here.
        RemoveBall(ball);
        // Rewards named "Credits" go to the credit total and any other name to experience; each
        // tween waits 1 s, then counts the display from its current value to the new total over 1
        // s.
        if (reward.Reward.Name == "Credits")
        {
            creditsWon += reward.Reward.Count;
            if (creditTween != null)
            {
                creditTween.Kill();
            }
            creditTween = HOTween.To(this, 1f, new TweenParms().Prop("CreditWinnings", new PlugDouble(creditsWon)).Delay(1f));
        }
        else
        {
            expWon += reward.Reward.Count;
            if (expTween != null)
            {
                expTween.Kill();
            } 
            expTween = HOTween.To(this, 1f, new TweenParms().Prop("ExpWinnings", new PlugDouble(expWon)).Delay(1f));
        }
        ball.FireText("+" + Util.CreditFormat(reward.Reward.Count, true, true, Util.DecimalFormat.OptionalDecimals) 
                           + " " + reward.Reward.Name);
        if (OnReward != null)
            OnReward(reward);
    }

    /// <summary>
    /// Removes the ball.
    /// </summary>
    /// <param name="ball">Ball to remove.</param>
    private void RemoveBall(PachinkoBall ball)
    {
        BallsInPlay.Remove(ball);
        // Completion needs no balls left to drop and none in play; the pending timeout is stopped
        // so completion does not start twice.
        if (ballsRemaining <= 0 && BallsInPlay.Count <= 0)
        {
            StopCoroutine("EndOfGameExpiration");
            StartCoroutine(CompletionAnimation());
        }
        Destroy(ball.gameObject);

    }
    /// <summary>
    /// Expires the ball.
    /// </summary>
    /// <param name="ball">Ball.</param>
    private void ExpireBall(PachinkoBall ball)
    {

        // Expired balls are paid through BallExpire and always counted as credits, with no tween
        // delay. The ball is destroyed but left in BallsInPlay for the caller to clear.
        PachinkoReward reward = Machine.BallExpire(betAmount, ball.Multiplier);
        creditsWon += reward.Reward.Count;
        if (creditTween != null)
        {
            creditTween.Kill();
        }
        creditTween = HOTween.To(this, 1f, new TweenParms().Prop("CreditWinnings", new PlugDouble(creditsWon)));
        ball.Expire();
        if (OnReward != null)
            OnReward(reward);
        Destroy(ball.gameObject);

    }
    /// <summary>
    /// End of game ball expiration.
    /// </summary>
    /// <returns>The of game expiration.</returns>
    private IEnumerator EndOfGameExpiration()
    {
        // After 20 s every ball still in play is expired; the foreach is fine because ExpireBall
        // leaves the list unchanged, and the list is cleared afterwards.
        yield return new WaitForSeconds(20f);
        if (BallsInPlay.Count > 0)
        {
            foreach (PachinkoBall ball in BallsInPlay)
            {
                ExpireBall(ball);
            }
        }
        BallsInPlay.Clear();
        StartCoroutine(CompletionAnimation());
    }

	/// <summary>
	/// Completion animation.
	/// </summary>
	/// <returns>The animation.</returns>
	protected virtual IEnumerator CompletionAnimation()
	{
		// Waits 3 s, shows the dialog with the credits won, waits another 3 s and raises
		// OnComplete.
		yield return new WaitForSeconds(3f);
        GameLogic.DisplayFreeSpinDialog(creditsWon);
        yield return new WaitForSeconds(3f);
		RaiseComplete();
		yield return null;
	}

    /// <summary>
    /// Raises the completion event.
    /// </summary>
    protected void RaiseComplete()
    {
        if (OnComplete != null)
            OnComplete.Invoke();
    }
    
    public virtual void Reset()
    {
        // Starts with 10 balls until Init sets the real count, zeroes the real and displayed
        // totals, reactivates every bucket with no value, and shows the tutorial.
        ballsRemaining = 10;
        UpdateBallText();
        creditsWon = 0;
        expWon = 0;
        CreditWinnings = 0;
        ExpWinnings = 0;
        foreach (PachinkoBucket bucket in Buckets)
        {
            bucket.gameObject.SetActive(true);
            bucket.SetValue(null);
        }
        TutorialPane.SetActive(true);
        ready = false;
    }

    /// <summary>
    /// Init with the specified bet amount and ball count.
    /// </summary>
    /// <param name="curBetAmount">Current bet amount.</param>
    /// <param name="ballCount">Ball count.</param>
    public void Init(double curBetAmount, int ballCount)
    {
        betAmount = curBetAmount;
        ballsRemaining = ballCount;
        UpdateBallText();
        foreach (PachinkoBucket bucket in Buckets)
        {
            // Each bucket label previews the reward at multiplier 1 and the current bet, using the
            // same machine call as a real landing.
            bucket.SetValue(Machine.LandInBucket(betAmount, 1, 
                                                 bucket.GetComponentInChildren<PachinkoBucketArea>().BucketName, 
                                                 UserManager.Instance.User).Reward);
        }
        ready = true;

        
    }

    #region Animation
    /// <summary>
    /// Gets or sets the credit winnings.
    /// </summary>
    /// <value>The credit winnings.</value>
    public double CreditWinnings
    {
        get 
        {
            return displayCreditsWon;
        }
        set 
        {
            // The setter is the tween target, so every tween step rewrites and commits the credit
            // label.
            displayCreditsWon = value;
            CreditsText.text = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);
            CreditsText.Commit();
        }
    }
    /// <summary>
    /// Gets or sets the exp winnings.
    /// </summary>
    /// <value>The exp winnings.</value>
    public double ExpWinnings
    {
        get 
        {
            return displayExpWon;
        }
        set 
        {
            // Same as the credits setter, for the experience label.
            displayExpWon = value;
            ExpText.text = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);
            ExpText.Commit();
        }
    }
    #endregion
}
