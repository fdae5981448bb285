// Stand-in for MvvmCross (core, 8.x API shape); the library is not served here.
// This file: commands. Execute runs only when CanExecute is true. The generic commands convert
// the object parameter to T. An async command starts its task from Execute (ExecuteAsync returns
// it) and, while that task runs, reports CanExecute false so it cannot start twice.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public abstract class MvxCommandBase : IMvxCommand
    {
        /// <summary>
        /// Raised at once on the thread that calls RaiseCanExecuteChanged in this stub, while
        /// MvvmCross's commands can be set to raise it on the UI thread.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        public void Execute() => Execute(null);
        public bool CanExecute() => CanExecute(null);
        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        protected static T ConvertParameter<T>(object parameter)
        {
            if (parameter is T typed)
                return typed;
            if (parameter == null)
                return default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
                return (T)(parameter is string name ? Enum.Parse(target, name, true) : Enum.ToObject(target, parameter));
            return (T)Convert.ChangeType(parameter, target, CultureInfo.InvariantCulture);
        }
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute();
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(ConvertParameter<T>(parameter));
        }
    }

    /// <summary>
    /// Allows one run at a time and offers no cancellation in this stub, while MvvmCross's async
    /// commands also take an allowConcurrentExecutions flag and delegates that receive a
    /// CancellationToken, and offer Cancel.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private int _running;

        public bool IsRunning => _running != 0;

        public override bool CanExecute(object parameter) => !IsRunning && CanExecuteCore(parameter);

        // The task is not awaited here; a fault stays on the task ExecuteAsync returns.
        public override void Execute(object parameter) => _ = ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecuteCore(parameter) || System.Threading.Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                return;
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteCoreAsync(parameter);
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _running, 0);
                RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteCore(object parameter);
        protected abstract Task ExecuteCoreAsync(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke() ?? true;
        protected override Task ExecuteCoreAsync(object parameter) => _execute() ?? Task.CompletedTask;
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;
        protected override Task ExecuteCoreAsync(object parameter) => _execute(ConvertParameter<T>(parameter)) ?? Task.CompletedTask;
    }
}
