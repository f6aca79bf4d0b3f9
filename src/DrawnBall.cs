using UnityEngine;

/// <summary>
/// A drawn ball. The eraser does not cut it but drains its weight.
/// </summary>
public class DrawnBall : PooledObject
{
    public Rigidbody2D rb;
    /// <summary>
    /// Radius before the ball's scale.
    /// </summary>
    public float radius = 0.5f;

    /// <summary>
    /// World radius.
    /// </summary>
    public float Radius
    {
        get { return radius * Mathf.Abs(transform.lossyScale.x); }
    }

    /// <summary>
    /// The body's mass; it never drops below 0.
    /// </summary>
    public float Weight
    {
        get { return rb.mass; }
        set { rb.mass = Mathf.Max(0, value); }
    }
}
