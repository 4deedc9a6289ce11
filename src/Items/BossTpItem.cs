using UnityEngine;

namespace Items {
    /// <summary>
    /// Used by the host in scene SceneName, it teleports every player to TpTo.
    /// </summary>
    public class BossTpItem : Item {
        public string SceneName { get; }
        public Vector3 TpTo { get; }

        public BossTpItem(int id, string name, string description, char tier, Sprite icon, string sceneName,
            Vector3 tpTo) : base(id, name, description, tier, icon) {
            SceneName = sceneName;
            TpTo = tpTo;
        }
    }
}
