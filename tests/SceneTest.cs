using System;
using System.IO;
using System.Reflection;
using Entities;
using Example;
using Items;
using Multiplayer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the example's scenes, each test with a save folder of its own.
    /// </summary>
    public abstract class SceneTest
    {
        protected SceneTest()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(Application.persistentDataPath);
            // A new run of the game starts naming players from the first name again.
            typeof(Shared).GetField("_currentNameIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        protected static void Run(params string[] commands)
        {
            foreach (string command in commands) Game.Run(command);
        }

        protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

        protected static Player Player => Tools.GetLocalPlayer() ?? Find<Player>();

        protected static Inventory Inventory => Tools.GetInventory();

        protected static string Text(string path) => Game.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

        protected static void Place(Component entity, float x, float y) =>
            entity.transform.position = new Vector3(x, y, entity.transform.position.z);

        /// <summary>
        /// Points the mouse at a world position.
        /// </summary>
        protected static void Aim(Vector3 target)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(target);
            Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
        }
    }
}
