using System;
using System.Windows.Input;

namespace Galmezo.Common
{
    /// <summary>
    /// A command that runs an action, for the buttons of the windows.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action mExecute;
        private readonly bool mCanExecute;

        /// <summary>
        /// Constructs a command that runs the action, and can run when canExecute is true.
        /// </summary>
        public RelayCommand(Action execute, bool canExecute)
        {
            mExecute = execute;
            mCanExecute = canExecute;
        }

        /// <summary>
        /// Never raised: whether the command can run is fixed when it is made.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return mCanExecute;
        }

        public void Execute(object parameter)
        {
            mExecute();
        }
    }
}
