/*
 * Plays a timeline and, when it starts, either stops it because its video is already marked
 * watched or marks it watched. Playback starts in OnEnable when playsAtBeginning is set, or
 * through PlayTimeline. TimelineGender exposes the gender value this timeline is meant for.
 */
using UnityEngine;
using UnityEngine.Playables;

public class TimelineController : MonoBehaviour
{
    [SerializeField] private IntroVideosDataSO introVideosData;
    [SerializeField] private VideoReferenceSO videoReferenceSO;
    [SerializeField] private PlayableDirector director;
    [SerializeField] private int gender;

    [SerializeField] private bool playsAtBeginning;

    [SerializeField] private bool checkVideoIsViewed = true;

    private bool isWatched;  
    
    private void OnEnable()
    {
        if (playsAtBeginning)
        {
            director.played += OnPlayablePlayed;
            director.Play();
        }
    }

    private void OnDisable()
    {       
        director.played -= OnPlayablePlayed;
    }

    public void PlayTimeline()
    {         
        director.played += OnPlayablePlayed;
        director.Play();
    }

    public int TimelineGender()
    {
        return gender;
    }
    
    /// <summary>
    /// Unsubscribes itself, so the watched check runs once per Play call. With checkVideoIsViewed
    /// off, isWatched is always false, so the timeline always plays and is marked watched.
    /// </summary>
    private void OnPlayablePlayed(PlayableDirector director)
    {
        isWatched = checkVideoIsViewed && introVideosData.GetVideoWatched(videoReferenceSO);
      
        director.played -= OnPlayablePlayed;

        if (isWatched)
        {
            director.Stop();
        }
        else
        {
            introVideosData.SetVideoWatched(videoReferenceSO, true);
        }        
    }
}
