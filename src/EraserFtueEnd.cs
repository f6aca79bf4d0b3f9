/*
 * Clears the HUD's EraserFtueActive flag when a Player-tagged collider enters.
 */
using UnityEngine;

public class EraserFtueEnd : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "Player")
		{
			PNL_HUD.EraserFtueActive = false;
		}
	}
}
