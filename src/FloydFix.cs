using System.Collections.Generic;

/// <summary>
/// Straightens an A* path: from each kept point, the path jumps to the farthest later point that
/// can be reached in a straight line over cells no dearer than those it passes, so walkers cut
/// across open ground instead of following the grid's zigzag.
/// </summary>
public static class FloydFix
{
    public static List<int> Floyd(List<int> path, AStarUtils astar)
    {
        if (path == null || path.Count < 3 || astar == null)
        {
            return path;
        }
        List<int> rs = new List<int>();
        int cur = 0;
        rs.Add(path[0]);
        while (cur < path.Count - 1)
        {
            // The dearest cell on the original stretch bounds what the straight line may cross.
            int maxcost = 1;
            int next = cur + 1;
            for (int j = cur + 1; j < path.Count; j++)
            {
                AStarNode n = astar.GetNode(path[j]);
                if (n != null && n.Cost > maxcost)
                {
                    maxcost = n.Cost;
                }
                if (astar.CanWalkStraight(path[cur], path[j], maxcost))
                {
                    next = j;
                }
            }
            rs.Add(path[next]);
            cur = next;
        }
        return rs;
    }
}
