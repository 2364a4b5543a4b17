namespace Velveno.Hunter.Domain;

/// <summary>
/// Résultat de l'authentification.
/// </summary>
public enum AuthentificationResult
{
    /// <summary>
    /// Authentifié
    /// </summary>
    Authenticate,

    /// <summary>
    /// User not exist
    /// </summary>
    UserNotExist,

    /// <summary>
    /// New User
    /// </summary>
    NewUser,

    /// <summary>
    /// Expired licence
    /// </summary>
    ExpiredLicence,

    /// <summary>
    /// Other Errors
    /// </summary>
    Error,

    /// <summary>
    /// Kept apart from Error so failures with no known cause can be told apart.
    /// </summary>
    UnknownError,

    /// <summary>
    /// No connectivity
    /// </summary>
    OfflineError
}
