/*
 * Each frame, takes the first teleporter whose isActive flag is set, picks the matching interior
 * clip and keeps this object's AudioSource playing. Start must run before Update, because the
 * AudioSource is fetched there.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;

public class AudioSoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] audioClips;

    [SerializeField]
    private Teleporter[] teleporters;
    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        ChangeAudioInteriors();
    }

    public void ChangeAudioInteriors()
    {
        int index = -1;

        for(int i = 0; i < teleporters.Length; i++) 
        { 
            if(teleporters[i].isActive)
            {
                index = i;
                break;
            }
        }

        // Only the first two teleporters have clips: teleporter i uses audioClips[i]. If none is
        // active (index stays -1) or a later one is, the current clip is kept.
        switch (index)
        {
            case 0:

                audioSource.clip = audioClips[0];
                break;
            case 1:

                audioSource.clip = audioClips[1];
                break;

            default:
                break;
        }

        if(!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }
}
