/*
 * A path-search node: G is the cost so far, H the heuristic, F their sum, and Parent leads back
 * along the path. CompareTo treats F values within 0.1 as equal and then prefers the lower H.
 */
using System;
using UnityEngine;

namespace Movement
{
    public class Node : IComparable<Node>
    {
        public readonly Vector3 Position;
        public Node Parent;
        public float G;
        public readonly float H;
        public float F => G + H;
        public readonly int DirectionToReach;
        
        public Node(Vector3 position, Node parent, float g, float h, int direction)
        {
            Position = position;
            Parent = parent;
            G = g;
            H = h;
            DirectionToReach = direction;
        }

        public int CompareTo(Node other) {
            return Math.Abs(other.F - F) < 0.1 ? H.CompareTo(other.H) : F.CompareTo(other.F);
        }

        public bool IsCloseTo(Vector3 other)
        {
            return Vector3.Distance(Position, other) < 0.1f;
        }
    }
}
