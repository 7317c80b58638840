using System.Collections.Generic;

/// <summary>
/// One cell of an A* graph. Its unit gives the cost of stepping into it; a node without a unit,
/// or whose cost reaches BlockCost (a wall), cannot be walked. A unit's cost change is taken up by
/// handing the unit to AddUnit again.
/// </summary>
public class AStarNode
{
    /// <summary>Cost from which a cell blocks (walls cost 100, fogged cells 1000 more).</summary>
    public const int BlockCost = 100;

    readonly AStarUtils m_cOwner;
    readonly List<IAStarUnit> m_lisUnits = new List<IAStarUnit>(1);

    public int x { get; private set; }
    public int y { get; private set; }
    public int key { get; private set; }

    /// <summary>Free flag for the graph's owner (the map marks opened fog cells with it).</summary>
    public bool UserData;

    public bool walkable { get; private set; }

    /// <summary>Cost of stepping into this cell.</summary>
    public int Cost { get; private set; }

    public AStarNode(AStarUtils owner, int x, int y, int key)
    {
        m_cOwner = owner;
        this.x = x;
        this.y = y;
        this.key = key;
    }

    /// <summary>
    /// Sets the node's unit: a new unit takes the place of the old one, the same unit again takes
    /// up its changed cost.
    /// </summary>
    public void AddUnit(IAStarUnit unit)
    {
        if (unit == null)
        {
            return;
        }
        if (m_lisUnits.Count == 0 || m_lisUnits[0] != unit)
        {
            m_lisUnits.Clear();
            m_lisUnits.Add(unit);
        }
        Cost = unit.Cost;
        walkable = Cost < BlockCost;
    }

    public IAStarUnit GetUnit(int index)
    {
        if (index < 0 || index >= m_lisUnits.Count)
        {
            return null;
        }
        return m_lisUnits[index];
    }

    /// <summary>The walkable nodes one step away (a diagonal step needs both sides open).</summary>
    public List<AStarNode> links
    {
        get
        {
            List<AStarNode> rs = new List<AStarNode>(8);
            m_cOwner.CollectLinks(this, rs);
            return rs;
        }
    }
}
