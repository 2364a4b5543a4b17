/*
 * Contract with two calls, one to start and one to stop loading.
 */
namespace DordeVan.Mobile.Maui.Infrastructure;

public interface ILoadingHandler
{
    void StartLoading();

    void StopLoading();
}
