/// <summary>
/// The native engine's error numbers.
/// </summary>
public enum OpensResult : uint
{
    success = 0,
    notFound,
    noLicense,
    licenseNotStarted,
    licenseExpired,
    activationRefused,
    networkError
}
