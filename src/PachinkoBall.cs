/*
 * A pachinko ball that passes peg and bucket hits to its owning PachinkoBonusView, which decides
 * rewards and destroys it after landing. It also spawns optional spawn and expire effects and
 * floating reward text.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Ball.
/// </summary>
public class PachinkoBall : MonoBehaviour
{

	public PachinkoBonusView View;
    public GameObject SpawnEffectPrefab;
    public GameObject ExpireEffectPrefab;
    public FlyupText FlyupTextPrefab;
    public int Multiplier = 1;

	void Start() 
	{
        // Spawns the optional spawn effect and plays the ball's own hit sound once when it
        // appears.
        Vector3 pos = transform.position;
        if (SpawnEffectPrefab != null)
        {
            GameObject spawnEffect = Instantiate(SpawnEffectPrefab, pos, Quaternion.identity) as GameObject;
        }
        PachinkoHitSound sound = GetComponent<PachinkoHitSound>();
        if (sound != null)
            sound.Hit();
	}
    /// <summary>
    /// Expire this instance.
    /// </summary>
    public void Expire()
    {
        Vector3 pos = transform.position;
        if (ExpireEffectPrefab != null)
        {
            GameObject spawnEffect = Instantiate(ExpireEffectPrefab, pos, Quaternion.identity) as GameObject;
        }

    }
    /// <summary>
    /// Fires the text.
    /// </summary>
    /// <param name="text">Text.</param>
    public void FireText(string text)
    {
        Vector3 pos = transform.position;
        // The text starts 75 units above the ball and is given that same position to fly from.
        pos.y += 75;
        FlyupText newText = Instantiate(FlyupTextPrefab, pos, Quaternion.identity) as FlyupText;
        newText.Fire(text, pos);
    }
    public void setMultiplier(int newMultiplier)
    {
        Multiplier = newMultiplier;
        // A multiplier above 1 shows the multiplier sprite; 1 or less restores the plain ball
        // sprite.
        if (Multiplier > 1)
            GetComponent<tk2dSprite>().SetSprite("Pachinko_Ball_Multiplier");
        else
            GetComponent<tk2dSprite>().SetSprite("Pachinko_Ball");
    }
	void OnCollisionEnter2D(Collision2D collision) 
    {
        // Pegs are handed to the view, which plays their sound; any other collider with a hit
        // sound plays it here.
        PachinkoPeg peg = collision.gameObject.GetComponent<PachinkoPeg>();
        if (peg != null)
        {
            View.PegHit(this, peg);
        }
        else
        {
            PachinkoHitSound sound = collision.gameObject.GetComponent<PachinkoHitSound>();
            if (sound != null)
                sound.Hit();
        }
	}
    void OnTriggerEnter2D(Collider2D other) 
    {
        // A bucket trigger ends the ball: the view computes the reward and destroys it.
        PachinkoBucketArea bucket = other.GetComponent<PachinkoBucketArea>();
        if (bucket != null)
        {
            View.BucketHit(this, bucket);
        }
    }
	
}
