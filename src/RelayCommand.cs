/*
 * ICommand that forwards Execute to a delegate and CanExecute to an optional predicate, treating a
 * missing predicate as always executable.
 */
using System;
using System.Windows.Input;

namespace Elmevik.Automation.Test.Tool
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;

        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        /// <summary>
        /// Subscribers are attached to WPF's CommandManager.RequerySuggested, so they fire whenever
        /// WPF requeries commands; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
