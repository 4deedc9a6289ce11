/*
 * Maps movement vectors to the eight direction indices used by pathfinding, and world positions to
 * isometric map coordinates.
 */
using System;
using UnityEngine;

namespace Movement
{
    public static class Positions
    {
        public static int GetDirection(Vector2 movement)
        {
            if (Math.Abs(movement.x) < 0.01 && Math.Abs(movement.y) < 0.01)
                return -1;
            var angle = Mathf.Atan2(movement.y, movement.x) * Mathf.Rad2Deg;
            if (angle < 0)
                angle += 360;
            // The angle is rounded to the nearest 45° and shifted by 2 to match
            // DirectionToCoordinates. Example: (1,0) gives 0° and direction 2; (0,1) gives 90° and
            // direction 4.
            var dir = (int)Math.Round(angle / 45) + 2;
            return dir % 8;
        }

        // Changes the entire coordinate system to adopt the isometric representation.
        public static Vector2 WorldToIso(Vector3 position)
        {
            // y is doubled and half of z subtracted, so height moves a point up the map.
            var temp = new Vector2(position.x, position.y * 2 - position.z / 2);
            return new Vector2(temp.x - temp.y, temp.x + temp.y);
        }
    }
}
