/*
 * Plays the clip at a given index of sounds once through audio_source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource audio_source;
    public AudioClip[] sounds;

    public void PlaySound(int index)
    {
        audio_source.PlayOneShot(sounds[index]);
    }
}
