/*
 * Sets a random local rotation at start, with each 0–360 angle scaled by rotation. It then moves
 * the object each frame along its local axis at speed units per second.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour {
	public float speed = 30f;
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;
	
	private Vector3 dir;
	
	void Start () {
		dir = new Vector3(
			Random.Range(0f, 360f),
			Random.Range(0f, 360f),
			Random.Range(0f, 360f));
		dir.Scale(rotation);
		transform.localEulerAngles = dir;
	}
	
	void Update () {
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}
}
