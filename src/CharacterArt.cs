using UnityEngine;

/// <summary>
/// The look of the player for one environment: the art spawned into the player, and the colours,
/// sprites and win animation the menus and end-of-round screen use with it.
/// </summary>
public class CharacterArt : PooledObject
{
    public Sprite sprite;
    public Color levelBgColor;

    [Header("End of round")]
    public Color eorBgColor;
    public Color eorTitleColor;
    public Sprite eorSprite;
    public Color eorJackpotColor;
    /// <summary>
    /// Optional; spawned on the end-of-round screen.
    /// </summary>
    public PooledObject winAnim;
    public string winAudioId;

    private Animator anim;

    /// <summary>
    /// The art's own Animator, on this object or a child (found even while inactive).
    /// </summary>
    public Animator Anim
    {
        get
        {
            if (!anim)
            {
                anim = GetComponentInChildren<Animator>(true);
            }
            return anim;
        }
    }
}
