/*
 * Open hands the Rigidbody2D to the physics simulation by making it dynamic.
 */
using UnityEngine;

public class TrapDoor : MonoBehaviour
{
    public void Open()
    {
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
    }
}
