/*
 * Flash pulses the sprite between the flash color and its 20% alpha version, then leaves it faint.
 */
using UnityEngine;

public class Undrawable : MonoBehaviour
{
    public SpriteRenderer sprite;

    internal void Flash()
    {
        StartCoroutine(EdUtils.TimerLoop(DWTD4.Game.Inst.undrawableFlashTime, t => {
            // t % (1/n) * n repeats n times; for n 4, t 0.3 gives 0.2.
            sprite.color = Color.Lerp(DWTD4.Game.Inst.undrawableFlashColor, DWTD4.Game.Inst.undrawableFlashColor.SetAlpha(0.2f), t % (1f / DWTD4.Game.Inst.undrawableFlashes) * DWTD4.Game.Inst.undrawableFlashes);
        }, () => {
            sprite.color = DWTD4.Game.Inst.undrawableFlashColor.SetAlpha(0.2f);
        }));
    }
}
