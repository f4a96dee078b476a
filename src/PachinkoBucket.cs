/*
 * Drives one bucket on a pachinko board. It shows the reward the bucket holds, slides it back and
 * forth along local x while Moving is set, and plays a hit effect and a doober burst when it is
 * struck. Update runs the motion each frame from LeftEdge, RightEdge and MoveSpeed, keeping the
 * direction in a private flag.
 */
using Engine;
using System;
using System.Linq;
using UnityEngine;

public class PachinkoBucket : MonoBehaviour {
    public bool Moving = false;
    public float LeftEdge = 0;
    public float RightEdge = 0;
    public float MoveSpeed = 0;

    public tk2dTextMesh RewardText;
    public tk2dSprite RewardImage;

    public GameObject StandardHitPrefab;
    public GameObject MultiplierHitPrefab;

    public DooberEmitter ExpEmitter;
    public DooberEmitter CreditsEmitter;

    /// <summary>
    /// True means moving toward RightEdge. It starts false, so a bucket that starts moving heads
    /// left first.
    /// </summary>
    private bool movingDirection = false;

    private void Start() {

    }

    /// <summary>
    /// A null resource hides both the reward image and the text. An "Exp" resource shows the
    /// diamond sprite, and any other name shows the coin sprite.
    /// </summary>
    public void SetValue(Resource resource) {
        if(resource == null) {
            RewardImage.gameObject.SetActive(false);
            RewardText.gameObject.SetActive(false);
        } else {
            RewardImage.gameObject.SetActive(true);
            RewardText.gameObject.SetActive(true);

            if(resource.Name == "Exp") {
                RewardImage.SetSprite("pachinko_diamond");
            } else {
                RewardImage.SetSprite("pachinko_coin");
            }


            RewardText.text = Util.CreditFormat(resource.Count,true,true,Util.DecimalFormat.OptionalDecimals);
            RewardText.Commit();
        }
    }

    private void Update() {
        if(Moving) {
            Vector3 pos = transform.localPosition;

            if(movingDirection) {
                pos.x += MoveSpeed * Time.deltaTime;
                // Overshoot is clamped and the direction flips. For example, MoveSpeed 100 at 0.02
                // s per frame moves 2 units, so x 99 becomes 101, is set back to RightEdge 100,
                // and the next frame moves left.
                if(pos.x > RightEdge) {
                    movingDirection = false;
                    pos.x = RightEdge;
                }
            } else {
                pos.x -= MoveSpeed * Time.deltaTime;
                if(pos.x < LeftEdge) {
                    movingDirection = true;
                    pos.x = LeftEdge;
                }
            }

            transform.localPosition = pos;
        }
    }

    public void Hit(bool bigDoobers, string type, bool multiplier = false) {
        Vector3 pos = transform.position;

        if(multiplier) {
            if(MultiplierHitPrefab != null) {
                GameObject p = (GameObject)GameObject.Instantiate(MultiplierHitPrefab,pos,Quaternion.identity);
            }

        } else {
            if(StandardHitPrefab != null) {
                GameObject p = (GameObject)GameObject.Instantiate(StandardHitPrefab,pos,Quaternion.identity);
            }
        }

        // Only "Exp" goes to ExpEmitter; every other type uses CreditsEmitter. Big hits emit 20
        // over a rectangle spanning x -200 to 200, and other hits emit 5 over x -100 to 100.
        if(type == "Exp") {
            if(bigDoobers) {
                this.ExpEmitter.Emit(20,0f,new Rect(-200,100,400,100));
            } else {
                this.ExpEmitter.Emit(5,1f,new Rect(-100,100,200,100));
            }
        } else {
            if(bigDoobers) {
                this.CreditsEmitter.Emit(20,0f,new Rect(-200,100,400,100));
            } else {
                this.CreditsEmitter.Emit(5,1f,new Rect(-100,100,200,100));
            }
        }

    }


}
