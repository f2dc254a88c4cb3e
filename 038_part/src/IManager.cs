/// <summary>
/// Implementers supply one yes-or-no test, Check, applied to any object passed in.
/// </summary>
public interface IManager
{
    bool Check(object parameter);
}
