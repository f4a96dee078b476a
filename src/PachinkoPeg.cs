/*
 * Holds a peg's multiplier, keeps its tk2dSprite showing the standard or the multiplier art to
 * match, and spawns a hit effect prefab at the peg when it is struck.
 */
using UnityEngine;

public class PachinkoPeg : MonoBehaviour {
    public int Multiplier = 1;
    public string MultiplierSprite;
    public string StandardSprite;

    public GameObject StandardHitPrefab;
    public GameObject MultiplierHitPrefab;

    /// <summary>
    /// Any value above 1 shows MultiplierSprite, and 1, 0 or a negative value shows StandardSprite.
    /// A tk2dSprite must sit on the same object.
    /// </summary>
    public void SetMultiplierValue(int val) {
        Multiplier = val;
        if(Multiplier > 1) {
            this.GetComponent<tk2dSprite>().SetSprite(MultiplierSprite);
        } else {
            this.GetComponent<tk2dSprite>().SetSprite(StandardSprite);
        }
    }

    public void Hit(bool multiplier = false) {
        Vector3 pos = transform.position;
        // The effect spawns one unit lower on z than the peg.
        pos.z--;
        if(multiplier) {
            if(MultiplierHitPrefab != null) {
                GameObject p = (GameObject)GameObject.Instantiate(MultiplierHitPrefab,pos,Quaternion.identity);
            }

        } else {
            if(StandardHitPrefab != null) {
                GameObject p = (GameObject)GameObject.Instantiate(StandardHitPrefab,pos,Quaternion.identity);
            }
        }
    }


}
