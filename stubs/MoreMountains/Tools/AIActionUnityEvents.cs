// Stand-in for MoreMountains.Tools' AIActionUnityEvents: an AI action that raises a UnityEvent when its state is entered.
using UnityEngine.Events;

namespace MoreMountains.Tools
{
    public class AIActionUnityEvents : AIAction
    {
        public UnityEvent TargetEvent = new UnityEvent();

        public override void OnEnterState()
        {
            base.OnEnterState();
            TargetEvent?.Invoke();
        }

        public override void PerformAction() { }
    }
}
