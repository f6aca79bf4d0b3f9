/*
 * Ends the level when a Player-tagged collider enters while the level is started: it swaps level
 * audio for goal sounds, starts the segment transition, plays the player's win animation and pins
 * the player horizontally.
 */
using UnityEngine;
using DWTD4;

public class GoalArea : MonoBehaviour
{
	public TimedDestroy pfxPrefab;
	public Transform pfxTarget;
	public float pfxSize;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.tag == "Player" && Game.LevelStarted)
		{
			LevelComplete();
		}
	}

	/// <summary>
	/// Clears LevelStarted first, so the goal completes only once until the level starts again.
	/// </summary>
	public void LevelComplete()
	{
		Game.LevelStarted = false;

		AudioController.SetCategoryVolume("SFX_BoulderAudio", .01f);
		AudioController.StopCategory("Looped_SFX");
		AudioController.StopCategory("SFX_BoulderAudio");
		AudioController.Play("Player_Goal_Get");
		AudioController.Play("UI_Goal_Get");
		AudioController.Play("UI_EOR_Cheering");

		Game.Inst.SegmentTransition(true, false, false);
		if (Game.PlayerInstance && Game.PlayerInstance.CurrentArt)
		{
			Game.PlayerInstance.CurrentArt.Anim.Play("Win", 0, 0);
			// Freezing X and rotation leaves the player free to move only vertically during the
			// win animation.
			Game.PlayerInstance.rb.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
		}
		enabled = false;
	}
}
