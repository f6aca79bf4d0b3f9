/// <summary>
/// Two collider choices, Polygon_Collider valued 0 and Edge_Collider valued 1.
/// </summary>
public enum ColliderTypeChoices
{
    Polygon_Collider,
    Edge_Collider
}
