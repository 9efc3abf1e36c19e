/*
 * Wraps an Action<T> and an optional Predicate<T> as a WPF command, casting the untyped parameter
 * to T for both.
 */
using System;
using System.Windows.Input;

namespace JalraLia.NET.Common.Utils.Clases
{
    /// <summary>
    /// A command whose action and can-execute check take the command parameter as T.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always allowed; the cast throws for a parameter
            // of another type, or for null when T is a non-nullable value type.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
