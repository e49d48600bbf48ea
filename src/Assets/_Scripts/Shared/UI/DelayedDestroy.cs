/*
 * Destroys its GameObject after time seconds from Start; a time of zero or less leaves the object
 * alive.
 */
using UnityEngine;
using System.Collections;

public class DelayedDestroy : MonoBehaviour {
   public float time;

   void Start () {
      if (this.time > 0.0f) {
         StartCoroutine(Destroy());
      }
   }

   IEnumerator Destroy() {
      yield return new WaitForSeconds(this.time);
      Destroy(gameObject);
   }
}
