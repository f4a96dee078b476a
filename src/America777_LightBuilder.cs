/*
 * Spawns numberOfLights copies of the light prefab one at a time, each offset from this object by
 * i times the x and y spacing and parented to it, waiting spawnDelay between spawns.
 */
using System.Collections;
using UnityEngine;

public class America777_LightBuilder : MonoBehaviour
{
    public GameObject light;
    public float distanceApart_x;
    public float distanceApart_y;
    public int numberOfLights;
    public float spawnDelay;

    private IEnumerator Start()
    {
        int i = 0;
        while (i < numberOfLights)
        {
            GameObject go = (GameObject) Object.Instantiate((Object) light, new Vector3(transform.position.x + i * distanceApart_x, transform.position.y + i * distanceApart_y, transform.position.z), Quaternion.identity);
            go.transform.parent = transform;
            // The wait also runs after the last light, so the log line appears one delay later.
            yield return (object) new WaitForSeconds(spawnDelay);
            ++i;
        }
        Debug.Log((object) "Finished Placing Lights");
    }
}
