/*
 * Runs an A* search over eight compass steps, expanded from a start position. The entity's Move
 * decides where each step ends. The search yields once per expanded node, so a long search spreads
 * across frames. It returns the step directions, which DirectionToCoordinates turns back into
 * offsets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Entities;
using UnityEngine;

namespace Movement
{
    public static class Pathfinding
    {
        public const float Offset = 0.6f;
        public const float Diagonal = 1.4142135f;

        /// <summary>
        /// Doubles y and ignores z before the Euclidean distance, so vertical gaps weigh twice as
        /// much. Example: (0,0) to (0,1) gives 2.
        /// </summary>
        public static float IsometricDistance(Vector3 a, Vector3 b)
        {
            a.y *= 2;
            b.y *= 2;
            a.z = 0;
            b.z = 0;
            return Vector3.Distance(a, b);
        }

        public static Vector3 DirectionToCoordinates(int direction)
        {
            // Indices step from (0,-1) around to (-1,-1). Any other value gives a zero offset.
            var (x, y) = direction switch
            {
                0 => (0, -1), 1 => (1, -1), 2 => (1, 0), 3 => (1, 1), 4 => (0, 1), 5 => (-1, 1), 6 => (-1, 0),
                7 => (-1, -1),
                _ => (0, 0)
            };
            return new Vector3Int(x, y, 0);
        }

        public static async Task<List<int>> FindPath(Vector3 from, Entity entity, Vector3 to, float targetDistance)
        {
            var opened = new List<Node>();
            var closed = new List<Node>();
            var distanceToTarget = IsometricDistance(from, to);
            var currentNode = new Node(from, null, 0, distanceToTarget, 0);
            opened.Add(currentNode);
            // After 500 nodes expanded short of the target, the search returns an empty path.
            var limiter = 0; // Used to prevent infinite loop
            while (opened.Count > 0 && limiter < 500)
            {
                // Linear scan for the lowest F; on ties the earliest opened node is kept.
                currentNode = opened[0];
                var minimumF = currentNode.F;
                foreach (var node in opened.Where(nd => nd.F < minimumF))
                {
                    minimumF = node.F;
                    currentNode = node;
                }

                opened.Remove(currentNode);
                closed.Add(currentNode);
                limiter++;
                // Stops once the estimate to the target is below targetDistance, so the goal only
                // needs to be within reach.
                if (currentNode.H < targetDistance) break;
                await Task.Yield();
                for (var i = 0; i < 8; i++)
                {
                    var direction = DirectionToCoordinates(i);
                    // Even indices are axis steps of 0.6. Odd indices are diagonal steps of about
                    // 0.85.
                    var distance = i % 2 == 0 ? Offset : Offset * Diagonal;
                    var next = entity.Move(currentNode.Position, direction, distance);
                    // Move returning the same position means the step is blocked.
                    if (currentNode.Position == next) continue;
                    var cost = currentNode.G + IsometricDistance(currentNode.Position, next);
                    // Nodes are matched by IsCloseTo, not exact equality. The closed list is not
                    // searched, so a closed position can be opened again.
                    var nextNodeIndex = opened.FindIndex(n => n.IsCloseTo(next));
                    if (nextNodeIndex != -1)
                    {
                        var nextNode = opened[nextNodeIndex];
                        if (nextNode.G <= cost) continue;
                        nextNode.G = cost;
                        nextNode.Parent = currentNode;
                    }
                    else
                    {
                        var h = IsometricDistance(next, to);
                        opened.Add(new Node(next, currentNode, cost, h, i));
                    }
                }
            }

            var path = new List<int>();
            // Hitting the cap away from the target yields an empty path. If the open list runs dry
            // first, the path leads to the last node expanded.
            if (limiter >= 500 && currentNode.H >= targetDistance) return path;
            // Follows parents back from the last closed node to the start, whose parent is null,
            // then reverses the list.
            for (var node = closed.Last(); node.Parent != null; node = node.Parent)
                path.Add(node.DirectionToReach);
            path.Reverse();
            return path;
        }
    }
}
