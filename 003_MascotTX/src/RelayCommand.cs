/*
 * Adapts a delegate to ICommand for binding; the parameter goes to execute, while the optional
 * canExecute predicate takes no argument.
 */
using System;
using System.Windows.Input;

namespace Mascot_TX
{
    public class RelayCommand : ICommand
    {
        private readonly Func<bool> canExecute;
        private readonly Action<object> execute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }
        /// <summary>
        /// Only commands with a predicate subscribe to CommandManager.RequerySuggested, so WPF
        /// re-queries just those.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                if (canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // A command without a predicate is always enabled.
            return this.canExecute == null || this.canExecute();
        }
        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
