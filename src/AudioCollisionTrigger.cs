/*
 * Plays a named sound through AudioController when this object's 2D collider meets a collider that
 * matches either a tag list or a layer mask. In one-shot mode, OnCollisionEnter2D tests each
 * contact of a new collision against a speed and an impulse threshold and plays at most once per
 * collision. In grinding-loop mode the collision callback does nothing; Update instead starts the
 * sound while this rigidbody is faster than minVelocity and touching a matching collider, and
 * stops it when either condition fails. Awake caches the Rigidbody2D and Collider2D that loop mode
 * reads, and Update does nothing unless both exist.
 */
using UnityEngine;

public class AudioCollisionTrigger : MonoBehaviour
{
    [SerializeField] string[] collisionTags;

    [SerializeField] LayerMask collisionLayers;

    [SerializeField] float minVelocity;
    [SerializeField] float minImpulse;
    [SerializeField] string audioToPlay;
    [SerializeField] bool grindingLoop;

    Rigidbody2D rb;
    Collider2D collider;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Loop mode is driven entirely from Update, so new collisions play nothing here.
        if (grindingLoop) return;

        for (int i = 0; i < collisionTags.Length; i++)
        {
            if (collision.collider.tag.CompareTo(collisionTags[i]) == 0)
            {
                for (int j = 0; j < collision.contacts.Length; j++)
                {
                    // Either threshold alone is enough: a contact with relative speed 1 against
                    // minVelocity 2 still plays if its normal impulse 5 beats minImpulse 3.
                    if (collision.contacts[j].relativeVelocity.magnitude > minVelocity || collision.contacts[j].normalImpulse > minImpulse)
                    {
                        AudioController.Play(audioToPlay);
                        // Returning after the first play keeps it to one sound per collision, even
                        // when several tags or contacts qualify.
                        return;
                    }
                }
            }
        }

        // OR-ing the object's layer bit into the mask leaves the mask unchanged only if that bit
        // was already set, so this is a membership test; layer 3 against mask 8 gives 8 | 8 == 8,
        // which passes.
        if ((int)collisionLayers == ((int)collisionLayers | 1 << collision.gameObject.layer))
        {
            for (int j = 0; j < collision.contacts.Length; j++)
            {
                if (collision.contacts[j].relativeVelocity.magnitude > minVelocity || collision.contacts[j].normalImpulse > minImpulse)
                {
                    AudioController.Play(audioToPlay);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Static, so one 100-slot buffer is shared by every instance; each use reads it right after
    /// GetContacts fills it.
    /// </summary>
    static Collider2D[] contacts = new Collider2D[100];

    private void Update()
    {
        if (!grindingLoop || !rb || !collider) return;

        // A speed exactly equal to minVelocity neither starts the sound (needs greater) nor stops
        // it (needs less), so the current state holds.
        if (!AudioController.IsPlaying(audioToPlay))
        {
            if (rb.velocity.magnitude > minVelocity && AnyValidContacts())
            {
                AudioController.Play(audioToPlay);
            }
        }
        else
        {
            if (rb.velocity.magnitude < minVelocity || !AnyValidContacts())
            {
                AudioController.Stop(audioToPlay);
            }
        }
    }

    bool AnyValidContacts()
    {
        int count = collider.GetContacts(contacts);
        for (int i = 0; i < count; i++)
        {
            if (IsValidContact(contacts[i])) return true;
        }
        return false;
    }

    /// <summary>
    /// The layer is checked before the tags, and either match is enough; no per-contact speed or
    /// impulse test applies here, because Update already gates on this rigidbody's own speed.
    /// </summary>
    bool IsValidContact(Collider2D _collider)
    {
        if ((int)collisionLayers == ((int)collisionLayers | 1 << _collider.gameObject.layer))
        {
            return true;
        }

        for (int i = 0; i < collisionTags.Length; i++)
        {
            if (_collider.tag.CompareTo(collisionTags[i]) == 0)
            {
                return true;
            }
        }
        return false;
    }
}
