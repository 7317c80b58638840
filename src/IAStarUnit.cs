/// <summary>
/// What stands on an A* node and sets the cost of walking into it.
/// </summary>
public interface IAStarUnit
{
    int Cost { get; }

    void SetCost(int cost);
}
