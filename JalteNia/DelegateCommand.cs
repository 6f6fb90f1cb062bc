/*
 * Adapts either a parameterless delegate or an object-taking delegate to ICommand so it can be
 * bound as a command; CanExecute always returns true.
 */
using System;
using System.Windows.Input;


namespace JalteNia
{
    public class DelegateCommand: ICommand  
    {
        private readonly Action<object> _paction;
        private readonly Action _action;

        public DelegateCommand(Action action)
        {
            _action = action;
        }

        public DelegateCommand(Action<object> paction)
        {
            _paction = paction;
        }

        public void Execute(object parameter)
        {
            // The parameterless action runs only when no object-taking action was given, and the
            // parameter is then ignored.
            if (_paction == null)
            {
                _action();
            }
            else
            {
                _paction(parameter);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

    }
}
