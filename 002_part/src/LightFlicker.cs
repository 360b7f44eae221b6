/*
 * Makes the attached Light flicker. An endless coroutine picks a random fraction of the light's
 * starting intensity and waits a random interval before picking again, while Update writes the
 * latest pick to the light every frame.
 */
using System;
using UnityEngine;

// LightFlicker
[System.Serializable]
public class LightFlicker : MonoBehaviour {
  private float originalIntensity;
  private float newIntensity;
  public float minFlickerTime;
  public float maxFlickerTime;
  public float minIntensity;
  public float maxIntensity;
  public LightFlicker() {
    minFlickerTime = 0.1f;
    maxFlickerTime = 0.06f;
    minIntensity = 0.4f;
    maxIntensity = 1f;
  }
  public virtual void Start() {
    originalIntensity = ((Light) this.GetComponent(typeof(Light))).intensity;
  }
  public virtual void Update() {
    this.light.intensity = newIntensity;
  }
  public virtual System.Collections.IEnumerator Main() {
    for (;;) {
      // For example, an original intensity of 2 with the default range of 0.4 to 1 gives a value
      // between 0.8 and 2.
      newIntensity = originalIntensity * UnityEngine.Random.Range(minIntensity, maxIntensity);
      yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(minFlickerTime, maxFlickerTime));
    }
  }
}
