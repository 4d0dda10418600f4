/*
 * Plays one clip at a time from an indexed list on a single AudioSource. The first instance is
 * reachable as sm, and the buttons shown call playSound(0) for their click.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager sm;
    public AudioSource audioSource;
    public List<AudioClip> audioList;

    private void Awake()
    {
        if(sm == null)
        {
            sm = this;
        }
    }

    void Start()
    {
        // Replaces any AudioSource set in the Inspector with the one on this GameObject, or with
        // null if there is none.
        audioSource = gameObject.GetComponent<AudioSource>();
    }

    void Update()
    {
        
    }

    public void playSound(int clip)
    {
        audioSource.loop = false;
        // Each call swaps the clip and cuts off whatever was playing; an index outside audioList
        // throws.
        audioSource.clip = audioList[clip];
        audioSource.Play();
    }
    public void playSoundLoop(int clip)
    {
        audioSource.loop = true;
        audioSource.clip = audioList[clip];
        audioSource.Play();
    }

    public void stopSound()
    {
        audioSource.Stop();
    }
}
