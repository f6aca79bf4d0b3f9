/*
 * Eases this transform so the main camera's view center follows the target's x position at the
 * constant height fixedY.
 */
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{
    public float dampTime = 0.15f;
    private Vector3 velocity = Vector3.zero;
    public Transform target;
    public float fixedY;

    // Update is called once per frame
    void Update()
    {
        if (target)
        {
            Vector3 point = Camera.main.WorldToViewportPoint(target.position);
            // Offset from the world point at the viewport center, at the target's depth, to the
            // goal point; SmoothDamp closes it over about dampTime seconds.
            Vector3 delta = new Vector3(target.position.x, fixedY, 0) - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
            Vector3 destination = transform.position + delta;
            transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
        }
    }
}
