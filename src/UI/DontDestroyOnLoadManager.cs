using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Keeps its object across scene loads until DestroyAll, as the network manager during a session.
    /// </summary>
    public class DontDestroyOnLoadManager : MonoBehaviour
    {
        private static readonly List<GameObject> Kept = new List<GameObject>();

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Kept.Add(gameObject);
        }

        public static void DestroyAll()
        {
            foreach (GameObject kept in Kept)
            {
                if (kept) Destroy(kept);
            }

            Kept.Clear();
        }
    }
}
