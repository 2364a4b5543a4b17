namespace Velveno.Hunter.Infrastructure;

/// <summary>
/// Permet de démarrer et d'arrêter un chargement.
/// </summary>
public interface ILoadingHandler
{
    /// <summary>
    /// Démarrage d'un chargement.
    /// </summary>
    public void StartLoading();

    /// <summary>
    /// Arrêt d'un chargement.
    /// </summary>
    public void StopLoading();
}
