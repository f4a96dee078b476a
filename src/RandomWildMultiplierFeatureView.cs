/*
 * Switches a wild-multiplier display between an inactive and an active state. Activate shows the
 * "x N" text and the active state right away. StartDeactivate runs Deactivate as a coroutine: it
 * shows the text again, waits, and then restores the inactive state and hides the text. Both paths
 * throw if any of the three wired objects is missing.
 */
using System.Collections;
using UnityEngine;

public class RandomWildMultiplierFeatureView : MonoBehaviour
{
    public GameObject InactiveState;

    public GameObject ActiveState;

    public tk2dTextMesh MultiplierTextField;

    public float StartDelay;

    public float EndDelay;

    public int Multiplier;

    /// <summary>
    /// Used in place of EndDelay when deactivation is skipped.
    /// </summary>
    private const float SkippedTextDelay = 2f;
	
    public void Activate()
    {
        if (MultiplierTextField == null)
        {
            throw new System.Exception("Please wire up the Multiplier Text Field for the RandomWildMultiplierTextField");
        }
        if (ActiveState == null)
        {
            throw new System.Exception("Please wire up the ActiveState for the RandomWildMultiplierTextField");
        }

        if (InactiveState == null)
        {
            throw new System.Exception("Please wire up the InActiveState for the RandomWildMultiplierTextField");
        }

        MultiplierTextField.gameObject.SetActive(true);
        // Reads Multiplier at call time, so a value of 3 shows "x 3".
        MultiplierTextField.text = "x " + Multiplier;
        InactiveState.SetActive(false);
        ActiveState.SetActive(true);
    }
    
    public void StartDeactivate(bool isSkipped)
    {
        StartCoroutine(Deactivate(isSkipped));
    }

    public IEnumerator Deactivate(bool isSkipped)
    {
        if (MultiplierTextField == null)
        {
            throw new System.Exception("Please wire up the Multiplier Text Field for the RandomWildMultiplierTextField");
        }
        if (ActiveState == null)
        {
            throw new System.Exception("Please wire up the ActiveState for the RandomWildMultiplierTextField");
        }

        if (InactiveState == null)
        {
            throw new System.Exception("Please wire up the InActiveState for the RandomWildMultiplierTextField");
        }

        // Makes the player feel like they won the multiplier in the feature before deactivating
        MultiplierTextField.gameObject.SetActive(true);
        MultiplierTextField.text = "x " + Multiplier;

        // With EndDelay 0.5 and isSkipped true, the wait is 2 seconds, so skipping does not always
        // shorten the wait.
        var textDelay = EndDelay;
        if (isSkipped)
        {
            textDelay = SkippedTextDelay;
        }
        yield return new WaitForSeconds(textDelay);

        // Runs only after the wait, so the multiplier text stays visible for the whole delay.
        InactiveState.SetActive(true);
        ActiveState.SetActive(false);
        MultiplierTextField.gameObject.SetActive(false);
    }
}
