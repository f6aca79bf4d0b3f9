/*
 * Checks its particle system every half second. Once the system and its children have finished, it
 * deactivates or destroys the object and stops checking.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	public bool OnlyDeactivate;

	void OnEnable() {
		StartCoroutine("CheckIfAlive");
	}

	IEnumerator CheckIfAlive () {
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if(!GetComponent<ParticleSystem>().IsAlive(true)) {
				if(OnlyDeactivate) {
					gameObject.SetActive(false);
				} else {
					GameObject.Destroy(gameObject);
				}
				break;
			}
		}
	}
}
