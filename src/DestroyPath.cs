/*
 * Declares per-path state as fields only: whether a drawn path is permanent, a countdown before it
 * disappears, mass-scaling options, a vertex list and a center of mass.
 */
using System.Collections.Generic;
using DWTD4.Extensions;
using UnityEngine;


public class DestroyPath : MonoBehaviour
{
    public bool isPermanent;
    public float destroyCounter; //Counter after which the line should dissappear.
    private bool canDestroy;
    private DrawingManager managerScript;

    private bool dynamicMass;

    private float massScale;

    private List<Vector2> newVerticies = new List<Vector2>();

    private Vector2 centerOfMass = Vector2.zero;
}
