/*
 * On each enable, stops and clears every child particle system, then replays them all one frame
 * later from a coroutine.
 */
using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour {
	ParticleSystem[] systems;

	void OnEnable () {
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem ps in systems) {
			ps.Stop(true);
			ps.Clear(true);
		}
		StartCoroutine("WaitFrame");
	}

	IEnumerator WaitFrame() {
		yield return null;
		foreach(ParticleSystem ps in systems) {
			ps.Play(true);
		}
	}
}
