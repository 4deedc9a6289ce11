// Stand-in for the Unity engine: Input (keys held as the host sets them), KeyCode and Camera. Not the
// engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Space,
        Alpha1, Alpha2, Alpha3, Alpha4, Alpha5,
        A, D, E, M, S, W,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Escape
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Seen = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        // Host: press or release a key. GetKeyDown is true in the first frame that sees it held since it
        // was last released, even when released and pressed again between two frames.
        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                Held.Add(key);
            }
            else
            {
                Held.Remove(key);
                Seen.Remove(key);
            }
        }

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);

        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow),
            _ => throw new ArgumentException("Unknown axis " + axisName)
        };

        private static float Axis(KeyCode key, KeyCode other) => Held.Contains(key) || Held.Contains(other) ? 1 : 0;

        internal static void NextFrame()
        {
            Down.Clear();
            Down.UnionWith(Held.Except(Seen));
            Seen.Clear();
            Seen.UnionWith(Held);
        }

        internal static void Reset()
        {
            Held.Clear();
            Seen.Clear();
            Down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    // A fixed view: a 1920x1080 screen centred on the camera, 32 pixels per unit.
    public class Camera : Behaviour
    {
        public static Camera main => EngineLoop.Components.OfType<Camera>()
            .FirstOrDefault(c => c.IsActiveAndEnabled && c.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - 960) / 32, centre.y + (position.y - 540) / 32, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3((position.x - centre.x) * 32 + 960, (position.y - centre.y) * 32 + 540, position.z);
        }
    }
}
