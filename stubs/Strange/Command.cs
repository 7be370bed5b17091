// Stand-in for StrangeIoC: commands run when their bound signal is dispatched, injected with its arguments.
using System;
using System.Collections.Generic;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class Command
    {
        internal CommandBinder mBinder;

        public bool retain { get; private set; }

        public virtual void Execute()
        {
        }

        // The binder holds a retained command until Release.
        public void Retain()
        {
            if (retain)
                return;
            retain = true;
            mBinder?.mRetained.Add(this);
        }

        public void Release()
        {
            retain = false;
            mBinder?.mRetained.Remove(this);
        }
    }

    public class CommandBinder
    {
        private InjectionBinder mInjectionBinder;
        internal List<Command> mRetained = new List<Command>();

        public CommandBinder(InjectionBinder pInjectionBinder)
        {
            mInjectionBinder = pInjectionBinder;
        }

        public IList<Command> retainedCommands { get { return mRetained.AsReadOnly(); } }

        // Binds the context's shared instance of the signal.
        public CommandBinding Bind<TSignal>() where TSignal : BaseSignal
        {
            CommandBinding binding = new CommandBinding(this);
            mInjectionBinder.GetInstance<TSignal>().mCommandHook += binding.Run;
            return binding;
        }

        internal void Execute(Type pCommandType, Type[] pTypes, object[] pArgs)
        {
            Command command = (Command)Activator.CreateInstance(pCommandType);
            command.mBinder = this;
            mInjectionBinder.Inject(command, pTypes, pArgs);
            command.Execute();
        }
    }

    public class CommandBinding
    {
        private CommandBinder mBinder;
        private List<Type> mCommands = new List<Type>();

        internal CommandBinding(CommandBinder pBinder)
        {
            mBinder = pBinder;
        }

        public CommandBinding To<TCommand>() where TCommand : Command, new()
        {
            mCommands.Add(typeof(TCommand));
            return this;
        }

        /// <summary>
        /// The commands run at once, one after another, whether or not an earlier one is retained.
        /// Unlike StrangeIoC's InSequence, nothing here waits for Release.
        /// </summary>
        internal void Run(Type[] pTypes, object[] pArgs)
        {
            foreach (Type commandType in mCommands.ToArray())
                mBinder.Execute(commandType, pTypes, pArgs);
        }
    }
}
