/*
 * Starts the HUD's eraser Ftue with this component when a Player-tagged collider enters; the gizmo
 * draws hintOrigin to hintTarget.
 */
using UnityEngine;

public class EraserFtue : MonoBehaviour {

	public Vector2 hintOrigin;
	public Vector2 hintTarget;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "Player")
		{
			PNL_HUD.Inst.StartEraserFtue(this);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine(hintOrigin, hintTarget);
	}
}
