/*
 * Keeps a static handle set in Awake and paints every bar sprite with the colour indexed by the
 * environment's enum value in colorPerEnvironment.
 */
using UnityEngine;

public class ViewportBars : MonoBehaviour
{

    public static ViewportBars Inst { get; private set; }

    public SpriteRenderer[] barRenderers;

    [Header("Environment Color Order: Metro, Outdoor, Construction, Medieval, Space")]
    public Color[] colorPerEnvironment;

    void Awake() {
        Inst = this;
    }

    public void UpdateBarColors(DWTD4.Environment environment) {
        foreach (var sr in barRenderers)
            sr.color = colorPerEnvironment[(int)environment];
    }
}
