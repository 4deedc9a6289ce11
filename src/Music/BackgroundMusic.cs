/*
 * Plays the tracks in a loop, one after another with a 2-second gap; the first starts 2 seconds
 * after play begins. SetTracks fades the current list out, stops the playing track, swaps in the
 * new list and restores the volume, after which playback restarts from the first new track.
 */
using System.Collections;
using UnityEngine;

namespace Music
{
    public class BackgroundMusic : MonoBehaviour
    {
        private int _currentTrackIndex = -1;
        private float _timeLeft = 2;
        private float _volume = 1f;
        
        
        [SerializeField]
        private AudioSource[] tracks;

        void Update()
        {
            if (tracks.Length == 0) return;

            _timeLeft -= Time.deltaTime;
            if (_timeLeft > 0) return;

            _currentTrackIndex = (_currentTrackIndex + 1) % tracks.Length;

            // The next track starts 2 seconds after this one's clip ends.
            _timeLeft = tracks[_currentTrackIndex].clip.length + 2;

            tracks[_currentTrackIndex].Play();
        }

        public void SetTracks(AudioSource[] newTracks)
        {
            StartCoroutine(TransitionTracks(newTracks));
        }

        private IEnumerator TransitionTracks(AudioSource[] newTracks)
        {
            // Twenty steps of 0.05 s, so a fade takes about one second; at volume 0 the loop is
            // skipped. Update keeps running meanwhile and may start the next track.
            var transitionStep = _volume / 20;

            var volume = _volume;

            while (volume > 0)
            {
                volume -= transitionStep;
                UpdateTracksVolume(volume);

                yield return new WaitForSeconds(0.05f);
            }

            if (tracks.Length != 0 && _currentTrackIndex != -1)
                tracks[_currentTrackIndex].Stop();

            _currentTrackIndex = -1;
            _timeLeft = 2;
            tracks = newTracks;

            UpdateTracksVolume(_volume);
        }

        private void UpdateTracksVolume(float volume)
        {
            foreach (var track in tracks)
            {
                track.volume = volume;
            }
        }

        public void SetVolume(float volume)
        {
            _volume = volume;
            UpdateTracksVolume(volume);
        }
    }
}
