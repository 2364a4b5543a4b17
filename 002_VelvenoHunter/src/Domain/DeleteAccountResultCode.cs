namespace Velveno.Hunter.Domain;

/// <summary>
/// Code retour de la suppression d'un compte.
/// </summary>
public enum DeleteAccountResultCode
{
    /// <summary>
    /// Unauthorized is kept apart from Error so a refused deletion can be handled on its own.
    /// </summary>
    Ok,
    Unauthorized,
    Error
}
