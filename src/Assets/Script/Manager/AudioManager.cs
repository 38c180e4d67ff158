/*
 * Keeps one shared AudioManager for the scene and holds the audio mixer snapshots and game-start
 * music source set on the component. Awake registers the first instance as Instance and destroys
 * any later duplicate's whole GameObject. Initialize calls Reset and then stops the game-start
 * music.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Script.Manager
{
    public class AudioManager : MonoBehaviour
    {

        public AudioMixerSnapshot mainSnapshotPause;
        public AudioMixerSnapshot mainSnapshotNormal;
        public AudioMixerSnapshot musicSnapshotIntro; // music snapshot use intro
        public AudioMixerSnapshot musicSnapshotGameStart; // music snapshot use getting started
        public AudioMixerSnapshot musicSnapshotGameEnd; // music snapshot use game end

        public AudioSource musicGameStart;

        /// <summary>
        /// Stays null until the first AudioManager's Awake runs.
        /// </summary>
        private static AudioManager _instance;
        public static AudioManager Instance
        {
            get { return _instance; }

        }


        public void Initialize()
        {
            Reset();
            // musicGameStart must be assigned before Initialize is called, or Stop throws a
            // NullReferenceException.
            musicGameStart.Stop();
        }

        public void Reset()
        {

        }


        public void GameStart()
        {
        }

        public void GameEnd()
        {
        }

        public void GameIntro()
        {
        }

        void Awake()
        {
            // Unity's bool check on an object is false for both null and a destroyed instance, so
            // a new manager can take over after the old one is destroyed.
            if (_instance)
                Destroy(gameObject);
            else
                _instance = this;
        }

        void Update()
        {
        }
    }
}
