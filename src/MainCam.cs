/*
 * Registers the static instance and, below a 3:2 aspect such as 4:3, uses ipadSize as the
 * orthographic size.
 */
using UnityEngine;

public class MainCam : MonoBehaviour {

    public Camera cam;
	public float ipadSize = 4f;

    public static MainCam Inst { get; private set; }

    void Awake() {
        Inst = this;

		if (((float)Screen.width / Screen.height) < 1.5f)
		{
			// iPad aspect
			cam.orthographicSize = ipadSize;
		}
    }
}
