/*
 * Exposes a static freeze flag that DrawingManager sets during drawing.
 */
using UnityEngine;


public class FreezeMoving : MonoBehaviour
{
    private Rigidbody2D rb;
    public static bool freeze = false;

    internal void Init()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
    }
}
