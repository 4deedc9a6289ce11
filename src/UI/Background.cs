using UnityEngine;

namespace UI
{
    /// <summary>
    /// The sky behind the map, which turns to the boss sky during the final boss fight.
    /// </summary>
    public class Background : MonoBehaviour
    {
        [SerializeField] private Sprite baseBackground;
        [SerializeField] private Sprite bossBackground;

        public void SetBaseBackground()
        {
            GetComponent<SpriteRenderer>().sprite = baseBackground;
        }

        public void SetBossBackground()
        {
            GetComponent<SpriteRenderer>().sprite = bossBackground;
        }
    }
}
