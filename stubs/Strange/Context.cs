// Stand-in for StrangeIoC: a context owns the injection and command binders; the context view starts it.
using strange.extensions.command.impl;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    public class Context
    {
        // The most recently created context; views inject themselves through it.
        public static Context firstContext;

        public ContextView contextView;
        public InjectionBinder injectionBinder = new InjectionBinder();
        public CommandBinder commandBinder;

        public Context(ContextView view)
        {
            firstContext = this;
            contextView = view;
            commandBinder = new CommandBinder(injectionBinder);
            mapBindings();
            injectionBinder.InjectValues();
        }

        protected virtual void mapBindings()
        {
        }
    }

    public class ContextView : MonoBehaviour
    {
        public Context context;
    }
}
