/*
 * Turns a loading handler on, awaits the task, and turns the handler off in finally, so it goes
 * off even when the task throws. A null handler is skipped. The task is already running when it is
 * passed in, and the generic overload also returns the task's result.
 */
namespace Velveno.Hunter.Infrastructure;

public static class TasksExctensions
{
    public static async Task LoadingHandler(this Task task, DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler loadingHandler)
    {
        try
        {
            loadingHandler?.StartLoading();
            await task.ConfigureAwait(false);
        }
        finally
        {
            loadingHandler?.StopLoading();
        }

    }

    public static async Task<T> LoadingHandler<T>(this Task<T> task, DordeVan.Mobile.Maui.Infrastructure.ILoadingHandler loadingHandler)
    {
        try
        {
            loadingHandler?.StartLoading();
            return await task.ConfigureAwait(false);
        }
        finally
        {
            loadingHandler?.StopLoading();
        }

    }
}
