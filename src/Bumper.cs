/*
 * Reflects a tagged object's velocity off the bumper's surface, scales it by multiplier, and can
 * turn the player toward the new horizontal direction.
 */
using System.Collections.Generic;
using UnityEngine;
using DWTD4;

public class Bumper : MonoBehaviour {

	public List<string> effectedTags = new List<string> { "Player" };

	public float multiplier = 1.5f;
	public bool bounce = true;
	public bool turnPlayer = true;

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (effectedTags.Contains(collision.gameObject.tag))
        {
            AudioController.Play("Train_SpringButton");

            Quaternion rot = Quaternion.FromToRotation(transform.up, Vector3.up);
			Vector3 rVel = rot * collision.contacts[0].relativeVelocity;

			// With the bumper's up rotated onto the y axis, negating y reflects the velocity:
			// upright, (2,-3) becomes (2,3), then (3,4.5) at 1.5.
			rVel.y = -rVel.y;

			Vector3 target = Quaternion.Inverse(rot) * rVel * multiplier;

			if (bounce)
				collision.rigidbody.velocity = target;

			if (collision.gameObject.tag == "Player" && turnPlayer)
				Game.PlayerInstance.SetDirection(target.x >= 0);
		}
	}
}
