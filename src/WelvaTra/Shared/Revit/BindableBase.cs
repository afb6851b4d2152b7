using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelvaTra.Shared.Revit;

/// <summary>
/// Base of the view models and bound items: raises PropertyChanged for the named property.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
