/*
 * Holds the key for each player action as static fields that any code can read or reassign at run
 * time.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The keys of every action.
    /// </summary>
    public static class CustomInputManager
    {
        public static KeyCode upKey = KeyCode.W;
        public static KeyCode downKey = KeyCode.S;
        public static KeyCode leftKey = KeyCode.A;
        public static KeyCode rightKey = KeyCode.D;
        public static KeyCode dashKey = KeyCode.Space;
        public static KeyCode interactKey = KeyCode.E;
        public static KeyCode mapKey = KeyCode.M;
        public static KeyCode menuKey = KeyCode.Escape;
        /// <summary>
        /// Five spell keys, one for each of the five spell slots the inventory keeps.
        /// </summary>
        public static KeyCode spell1Key = KeyCode.Alpha1;
        public static KeyCode spell2Key = KeyCode.Alpha2;
        public static KeyCode spell3Key = KeyCode.Alpha3;
        public static KeyCode spell4Key = KeyCode.Alpha4;
        public static KeyCode spell5Key = KeyCode.Alpha5;
    }
}
