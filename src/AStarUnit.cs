/// <summary>
/// The plain A* unit: a cell's walking cost. A cost of AStarNode.BlockCost or more blocks it.
/// </summary>
public class AStarUnit : IAStarUnit
{
    public int Cost { get; private set; }

    public void SetCost(int cost)
    {
        Cost = cost;
    }
}
