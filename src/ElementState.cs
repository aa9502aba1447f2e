/// <summary>
/// Piece lifecycle: Burn until picked up, Moving while dragged, Placed after dropping.
/// </summary>
public enum ElementState
{
    Burn = 0,
    Moving,
    Placed
}
