// Stand-in for StrangeIoC: signals call their listeners, then the commands bound to them.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal
    {
        private List<Delegate> mListeners = new List<Delegate>();

        // Set by the command binder: runs the bound commands with the argument types and values.
        internal Action<Type[], object[]> mCommandHook;

        protected void Add(Delegate pListener)
        {
            if (!mListeners.Contains(pListener))
                mListeners.Add(pListener);
        }

        protected void Remove(Delegate pListener)
        {
            mListeners.Remove(pListener);
        }

        // A copy, so a listener may add or remove listeners while the signal is dispatching.
        protected Delegate[] Listeners()
        {
            return mListeners.ToArray();
        }

        protected void DispatchCommands(Type[] pTypes, params object[] pArgs)
        {
            if (mCommandHook != null)
                mCommandHook(pTypes, pArgs);
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action callback) { Add(callback); }
        public void RemoveListener(Action callback) { Remove(callback); }

        public void Dispatch()
        {
            foreach (Action listener in Listeners())
                listener();
            DispatchCommands(Type.EmptyTypes);
        }
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> callback) { Add(callback); }
        public void RemoveListener(Action<T> callback) { Remove(callback); }

        public void Dispatch(T type1)
        {
            foreach (Action<T> listener in Listeners())
                listener(type1);
            DispatchCommands(new[] { typeof(T) }, type1);
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> callback) { Add(callback); }
        public void RemoveListener(Action<T, U> callback) { Remove(callback); }

        public void Dispatch(T type1, U type2)
        {
            foreach (Action<T, U> listener in Listeners())
                listener(type1, type2);
            DispatchCommands(new[] { typeof(T), typeof(U) }, type1, type2);
        }
    }

    /// <summary>
    /// Three- and four-value signals take no listeners here, unlike StrangeIoC's, so dispatching
    /// them only runs the bound commands.
    /// </summary>
    public class Signal<T, U, V> : BaseSignal
    {
        public void Dispatch(T type1, U type2, V type3)
        {
            DispatchCommands(new[] { typeof(T), typeof(U), typeof(V) }, type1, type2, type3);
        }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public void Dispatch(T type1, U type2, V type3, W type4)
        {
            DispatchCommands(new[] { typeof(T), typeof(U), typeof(V), typeof(W) }, type1, type2, type3, type4);
        }
    }
}
