namespace WelvaTra.Shared.Revit;

/// <summary>
/// A copy that shares no mutable state with its source.
/// </summary>
public interface IDeepCopy<out T>
{
    T DeepCopy();
}
