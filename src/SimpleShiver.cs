using UnityEngine;

public class SimpleShiver : MonoBehaviour
{
    public float shiverPower = 2f;
    private Vector3 startRotation;

    private void Start()
    {
        this.startRotation = new Vector3(this.transform.localRotation.x, this.transform.localRotation.y, this.transform.localRotation.z);
    }

    private void Update()
    {
        this.transform.localRotation = Quaternion.Euler(new Vector3(this.transform.localRotation.x, this.transform.localRotation.y, startRotation.z + Random.Range(-this.shiverPower, this.shiverPower)));
    }
}
