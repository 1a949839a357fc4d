using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;
using System.Collections;
using MoreMountains.Feedbacks;

/// <summary>
/// On the first LevelStart event, loads LevelName additively behind a fade out and fade in.
/// </summary>
public class AdditiveSceneManager : MonoBehaviour, MMEventListener<TopDownEngineEvent>
{
    
    public MMTweenType fadeType;

    [Header("Scene Loading")]
    /// the method to use to load the destination level
    [Tooltip("the method to use to load the destination level")]
    public MMLoadScene.LoadingSceneModes LoadingSceneMode = MMLoadScene.LoadingSceneModes.MMSceneLoadingManager;
    
    public string LevelName;
    public float timeToFade;
    
    private MMLoadScene.LoadingSceneModes _currentLevelSceneMode;
    
    public void GoToLevel()
    {
        StartCoroutine(GotoLevelCo());
    }
    
    /// <summary>
    /// Fades to black, loads the scene, waits timeToFade, then fades back; an empty LevelName does
    /// nothing.
    /// </summary>
    protected virtual IEnumerator GotoLevelCo()
    {
        if (!string.IsNullOrEmpty(LevelName))
        {
            
            MMFadeEvent.Trigger(timeToFade, 1f, fadeType, 0, true, transform.position);
        
            // Synchronous load, so the scene is in place before the wait starts.
            SceneManager.LoadScene(LevelName,LoadSceneMode.Additive);

            yield return new WaitForSeconds(timeToFade);
            MMFadeEvent.Trigger(timeToFade, 0f, fadeType, 0, true,transform.position);
        }
	   
    }

    #region Event Listeners

    private void OnEnable()
    {
        this.MMEventStartListening<TopDownEngineEvent>();
    }
	
    private void OnDisable()
    {
        this.MMEventStopListening<TopDownEngineEvent>();
    }

    /// <summary>
    /// When a TopDown Engine EVent gets triggered, we do stuff
    /// </summary>
    /// <param name="eventType"></param>
    public void OnMMEvent(TopDownEngineEvent eventType)
    {
        if (eventType.EventType == TopDownEngineEventTypes.LevelStart)
        {
            // Once: the loaded scene's own LevelManager raises another LevelStart.
            this.MMEventStopListening<TopDownEngineEvent>();
            GoToLevel();
        }
    }
    
    #endregion
}
