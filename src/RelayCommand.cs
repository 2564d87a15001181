/*
 * Wraps a delegate as a WPF ICommand whose enabled state is fixed when the command is built.
 */
using System;
using System.Windows.Input;

namespace YouViewer
{
    /// <summary>
    /// Command that runs a delegate, with or without the command parameter.
    /// </summary>
    public sealed class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Action<object> executeWithParameter;
        private readonly bool canExecute;

        /// <summary>
        /// This constructor leaves the parameter version null, so Execute runs the parameterless
        /// delegate.
        /// </summary>
        public RelayCommand(Action execute, bool canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public RelayCommand(Action<object> execute, bool canExecute)
        {
            this.executeWithParameter = execute;
            this.canExecute = canExecute;
        }

#pragma warning disable CS0067 // the command's state never changes
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored, and the answer never changes after construction.
            return canExecute;
        }

        public void Execute(object parameter)
        {
            // A command built with Action<object> has execute null, so it receives the command
            // parameter instead.
            if (execute != null)
            {
                execute();
            }
            else
            {
                executeWithParameter(parameter);
            }
        }
    }
}
