/*
 * A pressure button: a hit from a tagged rigidbody with enough impulse plays a sound, fires
 * onPush, moves the button and latches it as pushed. On each collision exit, a coroutine waits
 * until the movement is idle and has been still for half a second. It then releases (onRelease,
 * move back) only if no active tagged collider still touches it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class PhysicsButton : ResettableObject
{
	const float MinTimeSinceLastMovement = 0.5f;

	public List<string> effectedTags = new List<string> () {
		"Player",
		"Drawn"
	};
	public MovingObject buttonMovement;
	public float minImpactForce = 0.0f;
	public UnityEvent onPush;
	public UnityEvent onRelease;

	bool pushed;
	new Collider2D collider = null;
	Collider2D[] contacts = new Collider2D[100];
	IEnumerator releaseCheckIe;

	bool ReadyToMove {
		get {
			// Needs both: e.g. last moved at 3.0 gives ready only after 3.5.
			return !buttonMovement.IsMoving && Time.time - buttonMovement.LastMovedTime > MinTimeSinceLastMovement;
		}
	}

	void Awake () {
		collider = GetComponent<Collider2D> ();
	}

	void OnCollisionEnter2D (Collision2D collision) {
		// The pushed latch allows one push per press; the tag is read from the rigidbody, not the
		// collider.
		if (!pushed && effectedTags.Contains (collision.rigidbody.tag)) {
			for (int i = 0; i < collision.contacts.Length; i++) {
				// One contact point reaching the threshold is enough; with the default 0 any
				// contact counts.
				if (collision.contacts [i].normalImpulse >= minImpactForce) {
					AudioController.Play ("Train_ButtonPress");
					onPush?.Invoke ();
					buttonMovement.Move ();
					pushed = true;
					return;
				}
			}
		}
	}

	void OnCollisionExit2D (Collision2D collision) {
		CheckForRelease ();
	}

	public void CheckForRelease () {
		if (!pushed) {
			return;
		}
		// Restarting keeps exactly one pending release check per button.
		if (releaseCheckIe != null) {
			StopCoroutine (releaseCheckIe);
			releaseCheckIe = null;
		}
		releaseCheckIe = EdUtils.WaitForCondition (() => ReadyToMove, () => {
			// Contacts beyond the 100-slot buffer are not examined.
			int contactCount = collider.GetContacts (contacts);
			for (int i = 0; i < contactCount; i++) {
				// A remaining tagged contact cancels this release; the next exit checks again.
				if (contacts[i] && contacts[i].isActiveAndEnabled && effectedTags.Contains(contacts[i].tag)) {
					return;
				}
			}
			onRelease?.Invoke ();
			buttonMovement.MoveBack ();
			pushed = false;
		}, float.PositiveInfinity);
		StartCoroutine (releaseCheckIe);
	}

	public override void Init (LevelSegment _segment) {
		// Only the latch is cleared; the movement is not sent back here.
		pushed = false;
	}
}
