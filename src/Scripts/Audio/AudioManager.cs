/*
 * Plays one-shot sound effects through a single shared source, reached via the static instance set
 * in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager instance;

        [SerializeField] private AudioSource audioSource;
        [SerializeField] private List<AudioClip> clips = new List<AudioClip>();

        private void Awake()
        {
            instance = this;
        }

        public void PlaySound(AudioClipType type)
        {
            // The enum value is the list index, e.g. Click is 2, so clips must be listed in enum
            // order.
            audioSource.PlayOneShot(clips[(int)type]);
        }
    }
}
