/*
 * Breaks in two stages when an object with a listed tag collides with it. The first contact swaps
 * the sprite to triggerSprite, spawns the trigger effect and records the time. A later contact,
 * after the cooldown, spawns the destruction effect and deactivates the object. Init reactivates
 * it and restores the sprite saved in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class FragileFloor : ResettableObject
{
    /// <summary>
    /// Seconds after the first contact during which a new contact does nothing; e.g. triggered at
    /// 2.00, a contact at 2.05 is ignored and one at 2.20 breaks it.
    /// </summary>
    private const float TriggerCooldown = 0.1f;
    
    public List<string> effectedTags = new List<string> { "Player" };
    public SpriteRenderer spriteRenderer;
    public Sprite triggerSprite;
    public TimedDestroy triggerPfx;
    public TimedDestroy destructionPfx;

    private bool triggered;
    private float triggerTime;
    private Sprite initialSprite;

    private void Awake()
    {
        initialSprite = spriteRenderer.sprite;
    }

    public override void Init(LevelSegment ls)
    {
        gameObject.SetActive(true);
        triggered = false;
        spriteRenderer.sprite = initialSprite;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (effectedTags.Contains(collision.gameObject.tag))
        {
            if (triggered)
            {
                if (Time.time - triggerTime > TriggerCooldown)
                {
                    if (destructionPfx)
                        Pooling.Spawn(destructionPfx.gameObject).GetComponent<TimedDestroy>().Destroy(3);

                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (triggerPfx)
                    Pooling.Spawn(triggerPfx.gameObject).GetComponent<TimedDestroy>().Destroy(3);

                spriteRenderer.sprite = triggerSprite;
                triggered = true;
                triggerTime = Time.time;
            }
        }
    }
}
