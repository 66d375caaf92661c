/*
 * Adapts two optional delegates to the WPF ICommand contract. CanExecute reports true when no
 * predicate is set, and Execute does nothing when no action is set. Callers invoke
 * RaiseCanExecuteChanged whenever the predicate's answer may have changed, so that bound controls
 * query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Prinovex.Core.Command
{
    public class DelegateCommand : ICommand
    {
        public bool CanExecute(object param)
        {
            if (CanExecuteHandler == null)
            {
                return true;
            }
            return CanExecuteHandler(param);
        }

        public void Execute(object param)
        {
            if (ExecuteHandler != null)
            {
                ExecuteHandler(param);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, null);
            }
        }

        public event EventHandler CanExecuteChanged;
        public Action<object> ExecuteHandler { get; set; }
        public Func<object, bool> CanExecuteHandler { get; set; }
    }
}
