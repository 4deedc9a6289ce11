/*
 * Switches the background music to this object's boss tracks when FinalBossTrack is called.
 */
using Music;
using UnityEngine;

namespace Minimap
{
    public class FinalBossZone : MonoBehaviour
    {
        public AudioSource[] bossTrack;
        [SerializeField] private BackgroundMusic music;

        public void FinalBossTrack()
        {
            music.SetTracks(bossTrack);
        }
    }
}
