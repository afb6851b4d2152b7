/*
 * Wraps an action as a WPF command whose CanExecute result is fixed at construction; Execute
 * passes the parameter to the action and does nothing if the action is null.
 */
using System;
using System.Windows.Input;

namespace WelvaTra.Shared.Revit;

public class CCommand : ICommand
{
    private readonly Action<object> _action;

    private bool _canExecute = false;

    public event EventHandler CanExecuteChanged;

    public CCommand(Action<object> action, bool canExecute)
    {
        _action = action;
        _canExecute = canExecute;
    }

    public void Execute(object parameter)
    {
        _action?.Invoke(parameter);
    }

    public bool CanExecute(object parameter)
    {
        return _canExecute;
    }
}
