using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading screen that the main menu loads while a level loads: the loading manager's progress goes to the
/// controller that shows it as a bar and a percentage.
/// </summary>
public class MMAdditiveLoadingScreen : SceneFile
{
    public override void Build()
    {
        var canvas = Object("LoadingCanvas").transform;
        var loading = Add<LoadingMMController>("LoadingMMController", canvas);
        var slider = Add<Slider>("progressSlider", loading.transform);
        Set(loading, "progressSlider", slider);
        Set(loading, "progressText", Text("progressText", slider.transform));
        Add<MMAdditiveSceneLoadingManager>("MMAdditiveSceneLoadingManager", canvas).OnProgress.AddListener(loading.SetProgress);
    }
}
