/// <summary>
/// A death shown in place of the player's own, spawned by a DeathSceneObject. It plays by itself
/// (its animation starts when it is enabled) and is recycled when the level restarts.
/// </summary>
public class DeathCutscene : PooledObject
{
}
