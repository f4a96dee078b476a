/*
 * Each frame sets the local z rotation to the starting angle plus a fresh random offset within
 * ±shiverPower, so the jitter never drifts.
 */
using UnityEngine;

public class SimpleShiver : MonoBehaviour
{
    public float shiverPower = 2f;
    private Vector3 startRotation;

    private void Start()
    {
        this.startRotation = this.transform.localEulerAngles;
    }

    private void Update()
    {
        this.transform.localRotation = Quaternion.Euler(new Vector3(startRotation.x, startRotation.y, startRotation.z + Random.Range(-this.shiverPower, this.shiverPower)));
    }
}
