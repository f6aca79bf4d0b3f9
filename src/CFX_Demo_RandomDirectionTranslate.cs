/*
 * Moves the object each frame at speed along a direction picked at start, adding gravity when that
 * is set.
 */
using UnityEngine;

public class CFX_Demo_RandomDirectionTranslate : MonoBehaviour {
	public float speed = 30f;
	public Vector3 baseDir = Vector3.zero;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;

	private Vector3 dir;

	void Start () {
		dir = new Vector3(
				Random.Range(0f, 360f),
				Random.Range(0f, 360f),
				Random.Range(0f, 360f)).normalized;
		// Scaling zeroes the components that axis zeroes, so with the default forward axis only z
		// remains before baseDir is added.
		dir.Scale(axis);
		dir += baseDir;
	}
	
	void Update () {
		transform.Translate(dir * speed * Time.deltaTime);

		if(gravity) {
			transform.Translate (Physics.gravity * Time.deltaTime);
		}
	}
}
