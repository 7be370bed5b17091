// Stand-in for StrangeIoC: fills [Inject] properties from bindings, command arguments or shared instances.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace strange.extensions.injector.impl
{
    public class InjectionBinding
    {
        internal Type mType;
        internal object mValue;
        internal bool mSingleton;

        internal InjectionBinding(Type pType)
        {
            mType = pType;
        }

        public InjectionBinding To<T>()
        {
            mType = typeof(T);
            return this;
        }

        public InjectionBinding ToValue(object pValue)
        {
            mValue = pValue;
            return this;
        }

        public InjectionBinding ToSingleton()
        {
            mSingleton = true;
            return this;
        }
    }

    public class InjectionBinder
    {
        private Dictionary<Type, InjectionBinding> mBindings = new Dictionary<Type, InjectionBinding>();
        private Dictionary<Type, object> mShared = new Dictionary<Type, object>();
        private HashSet<object> mInjectedValues = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private bool mValuesReady;

        public InjectionBinding Bind<T>()
        {
            InjectionBinding binding = new InjectionBinding(typeof(T));
            mBindings[typeof(T)] = binding;
            return binding;
        }

        public T GetInstance<T>()
        {
            object instance = GetInstance(typeof(T));
            return instance == null ? default(T) : (T)instance;
        }

        public void Inject(object pTarget)
        {
            Inject(pTarget, Type.EmptyTypes, new object[0]);
        }

        // A property takes the first unused argument whose type fits, unless its type is bound.
        internal void Inject(object pTarget, Type[] pArgTypes, object[] pArgs)
        {
            bool[] used = new bool[pArgs.Length];
            // Only [Inject] properties are set. No [PostConstruct] method is called afterwards, as
            // StrangeIoC would do once injection ends.
            foreach (PropertyInfo property in pTarget.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!property.IsDefined(typeof(InjectAttribute), true))
                    continue;
                Type type = property.PropertyType;
                int arg = 0;
                while (arg < pArgs.Length && (used[arg] || !type.IsAssignableFrom(pArgTypes[arg])))
                    arg++;
                object value;
                if (arg < pArgs.Length && !mBindings.ContainsKey(type))
                {
                    used[arg] = true;
                    value = pArgs[arg];
                }
                else
                    value = GetInstance(type);
                if (value != null)
                    property.SetValue(pTarget, value);
            }
        }

        // Called by the context once its bindings are made: each bound value is injected once.
        internal void InjectValues()
        {
            mValuesReady = true;
            foreach (Type type in new List<Type>(mBindings.Keys))
            {
                if (mBindings[type].mValue != null)
                    GetInstance(type);
            }
        }

        private object GetInstance(Type pType)
        {
            InjectionBinding binding;
            // A type with no binding gets one shared instance here, while StrangeIoC throws an
            // injection exception for an unbound type.
            if (!mBindings.TryGetValue(pType, out binding))
                return Shared(pType);
            if (binding.mValue != null)
            {
                if (mValuesReady && mInjectedValues.Add(binding.mValue))
                    Inject(binding.mValue);
                return binding.mValue;
            }
            // A binding left to its own type is shared as if it were ToSingleton, whereas in
            // StrangeIoC such a binding makes a new instance on every injection.
            if (binding.mSingleton || binding.mType == pType)
                return Shared(binding.mType);
            object instance = Create(binding.mType);
            if (instance != null)
                Inject(instance);
            return instance;
        }

        // One instance per concrete class, remembered before it is injected so cycles resolve.
        private object Shared(Type pType)
        {
            object instance;
            if (mShared.TryGetValue(pType, out instance))
                return instance;
            instance = Create(pType);
            if (instance == null)
                return null;
            mShared[pType] = instance;
            Inject(instance);
            return instance;
        }

        // Interfaces, abstract types, engine objects and types without a parameterless constructor stay null.
        private static object Create(Type pType)
        {
            if (pType.IsInterface || pType.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(pType)
                || pType.GetConstructor(Type.EmptyTypes) == null)
                return null;
            return Activator.CreateInstance(pType);
        }
    }
}
