/*
 * Destroys its own object once every particle system beneath it has stopped, provided
 * shouldDeleteOnFinish is set.
 */
using UnityEngine;

public class FXExpirationBehaviour : MonoBehaviour {
  protected ParticleSystem[] particleSystems;

  public bool shouldDeleteOnFinish = true;
    // Use this for initialization
	void Start () {
    particleSystems = this.GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
    if (this.shouldDeleteOnFinish) {
      // With no particle systems, done stays true and the object is destroyed on the first Update.
      bool done=true;
      foreach (ParticleSystem p in particleSystems) {
        if (p.IsAlive()) {
          done=false;
          break;
        }
      }
      if (done) {
        Object.Destroy(this.gameObject);
      }
    }	
	}
}
