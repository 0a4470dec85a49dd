/*
 * Random floor decoration: about 30% of instances are hidden on wake. The rest are placed 0.5 to
 * 1.8 units from the center on both x and z, each with a random sign, then laid flat and spun to a
 * random angle.
 */
using UnityEngine;

public class CLitter : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		if (Random.value < 0.3f) {
			gameObject.SetActive(false);
		} else {
			float offsetX = Random.Range (0.5f, 1.8f);
			if (Random.value > 0.5f){
				offsetX *= -1;
			}
			float offsetZ = Random.Range (0.5f, 1.8f);
			if (Random.value > 0.5f){
				offsetZ *= -1;
			}
			gameObject.transform.localPosition = new Vector3 (offsetX, 0, offsetZ);
			gameObject.transform.rotation = Quaternion.Euler (90, Random.value*360, 0);
		}
	}
}
