/*
 * Moves a 2D rigidbody sideways from the A and D keys. Update turns input into -1, 0 or 1, with A
 * winning if both are held, and FixedUpdate sets x velocity to that times Speed while keeping y.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float Speed;
    private float movex;

    // Use this for initialization
    void Start()
    {
        // Overrides any Inspector value with 5.
        Speed = 5;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.A))
            movex = -1;
        else if (Input.GetKey(KeyCode.D))
            movex = 1;
        else
            movex = 0;
    }

    void FixedUpdate()
    {
        this.GetComponent<Rigidbody2D>().velocity = new Vector2(movex * Speed, this.GetComponent<Rigidbody2D>().velocity.y);
    }
}
