/// <summary>
/// Exposes one read-only float, Probability, which every implementer must supply.
/// </summary>
public interface IProbabilityItem
{
    float Probability { get; }
}
