namespace IxveNor.DependencyInjection;

/// <summary>
/// Wird geworfen, wenn ein Externer Service durch
/// <see cref="ServiceCollectionExtensions.RequireExternalService{TService}"/> verlangt wird und der
/// Service nicht vorhanden ist.
/// </summary>
public class MissingExternalServiceException : Exception
{
    /// <summary>
    /// serviceType must not be null, because FullName is read for the message before the base
    /// constructor runs.
    /// </summary>
    public MissingExternalServiceException(Type serviceType, string serviceRegistrationMethodName) :base($"Für den Aufruf von '{serviceRegistrationMethodName}' ist es erforderlich, dass '{serviceType.FullName}' registriert wurde.")
    {
        ServiceType = serviceType;
    }

    public Type ServiceType { get; }
}
