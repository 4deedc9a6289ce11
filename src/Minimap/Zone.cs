/*
 * Makes this zone current: fires the panel's Activate trigger and passes the AudioSources on this
 * object to the music.
 */
using Music;
using UnityEngine;

namespace Minimap
{
    public class Zone : MonoBehaviour
    {
        private AudioSource[] _tracks;
        public Vector3 respawnPoint;
        [SerializeField] private Animator panel;
        [SerializeField] private BackgroundMusic music;
        
        private static readonly int Activate = Animator.StringToHash("Activate");

        private void Start()
        {
            // Filled only in Start, so calling SetAsCurrentZone earlier passes null tracks.
            _tracks = GetComponents<AudioSource>();
        }

        public void SetAsCurrentZone()
        {
            panel.SetTrigger(Activate);
            music.SetTracks(_tracks);
        }
    }
}
