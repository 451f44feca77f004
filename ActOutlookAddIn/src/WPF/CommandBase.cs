/*
 * Wraps a view-model action and its predicate as a WPF command. A null predicate makes the command
 * always runnable, and Execute asks the predicate again before it runs the action.
 */
using System;
using System.Windows.Input;

namespace ActOutlookAddIn.WPF
{
    /// <summary>A command of a view model: runs the action when the predicate allows it.</summary>
    public class CommandBase : ICommand
    {
        private readonly Func<object, bool> canExecute;
        private readonly Action<object> execute;

        public CommandBase(Func<object, bool> canExecute, Action<object> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Subscriptions are forwarded to CommandManager.RequerySuggested, so bound controls
            // re-query CanExecute whenever WPF suggests a requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }
    }
}
