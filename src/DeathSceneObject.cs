using DWTD4;
using UnityEngine;

/// <summary>
/// Put on a killer whose kills show a cutscene instead of the usual death effect.
/// </summary>
public class DeathSceneObject : MonoBehaviour
{
    public DeathCutscene deathCutscene;
    /// <summary>
    /// How long the cutscene plays before the level restarts (Game adds its deathSceneRestartDelay).
    /// </summary>
    public float cutsceneLength = 2f;

    /// <summary>
    /// Hides the player, shows the cutscene at this object as Game.CurrentDeathScene, and restarts
    /// the level when it is over. The cutscene goes under the level, so it goes with it.
    /// </summary>
    public void TriggerDeathScene()
    {
        if (Game.PlayerInstance)
        {
            Game.PlayerInstance.gameObject.SetActive(false);
        }

        Transform parent = Game.Inst.CurrentLevelSegment ? Game.Inst.CurrentLevelSegment.transform : null;
        Game.CurrentDeathScene = Pooling.Spawn(deathCutscene.gameObject, parent, transform.position, transform.rotation) as DeathCutscene;
        Game.Inst.DelayedRestart(cutsceneLength);
    }
}
