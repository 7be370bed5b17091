/*
 * Gives strange views overridable lifecycle hooks. Awake registers and then adds listeners, while
 * OnDestroy undoes both in reverse order, so subclasses override the hooks and leave Awake and
 * OnDestroy alone.
 */
using strange.extensions.mediation.impl;

namespace TabTale
{
    // Registration happens in Awake, so views that hide Start with their own still register.
    public class GameView : View
    {
        protected override void Awake()
        {
            base.Awake();
            OnRegister();
            AddListeners();
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnUnRegister()
        {
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }

        protected virtual void OnDestroy()
        {
            // Listeners come off before unregistering, mirroring Awake's order.
            RemoveListeners();
            OnUnRegister();
        }
    }
}
