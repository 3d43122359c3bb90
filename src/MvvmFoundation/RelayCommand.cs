/*
 * Wraps an Action as a WPF ICommand that can always execute; the command parameter is ignored and
 * requery notifications come from CommandManager.
 */
using System;
using System.Windows.Input;

namespace Autodesk.Inventor.InvAIRLookResources.MvvmFoundation
{
    /// <summary>A command that relays its execution to a delegate.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action m_execute;

        public RelayCommand(Action execute)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested, so WPF raises them on its
            // own requery passes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            m_execute();
        }
    }
}
