// Stands in for MvvmCross's commands (MvxCommand, MvxCommand<T>, MvxAsyncCommand, MvxAsyncCommand<T>).
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
        void RaiseCanExecuteChanged();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>Execute runs the action only when CanExecute says so (no predicate: always).</summary>
    public abstract class MvxCommandBase : IMvxCommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);

        public bool CanExecute() => CanExecute(null);
        public void Execute() => Execute(null);

        /// <summary>
        /// Handlers run at once on the caller's thread and are held strongly, while MvvmCross's
        /// command base keeps them by weak reference and can raise the event on the UI thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected static T Cast<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute();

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
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        public override void Execute(object parameter) => Execute(Cast<T>(parameter));

        public void Execute(T parameter)
        {
            if (_canExecute == null || _canExecute(parameter))
                _execute(parameter);
        }
    }

    /// <summary>Execute starts the task without waiting for it; ExecuteAsync returns it.</summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase, IMvxAsyncCommand
    {
        public override void Execute(object parameter) => ExecuteAsync(parameter);

        /// <summary>
        /// Overlapping runs are not blocked: while a task is running, CanExecute still answers as
        /// the predicate says, while MvvmCross's async command refuses new runs by default.
        /// </summary>
        public async Task ExecuteAsync(object parameter = null)
        {
            if (CanExecute(parameter))
                await ExecuteCoreAsync(parameter);
        }

        protected abstract Task ExecuteCoreAsync(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        protected override Task ExecuteCoreAsync(object parameter) => _execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast<T>(parameter));

        public void Execute(T parameter) => ExecuteAsync(parameter);

        public Task ExecuteAsync(T parameter) => base.ExecuteAsync(parameter);

        protected override Task ExecuteCoreAsync(object parameter) => _execute(Cast<T>(parameter));
    }
}
