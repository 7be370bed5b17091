// Stand-in for StrangeIoC: a view has the current context inject it when it wakes.
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (Context.firstContext != null)
                Context.firstContext.injectionBinder.Inject(this);
        }
    }
}
