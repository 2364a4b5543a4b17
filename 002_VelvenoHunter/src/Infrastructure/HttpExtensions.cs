/*
 * Awaits the task and returns the error handler's result when the task fails with
 * HttpRequestException, TaskCanceledException or WebException. Any other exception still reaches
 * the caller.
 */
using System.Net;

namespace Velveno.Hunter.Infrastructure;
public static class HttpExtensions
{
    public static async Task<T> CatchErrorHttpHandler<T>(this Task<T> task, Func<Task<T>> errorHandler)
    {
        try
        {
            return await task.ConfigureAwait(false);
        }
        catch (HttpRequestException)
        {
            return await errorHandler().ConfigureAwait(false);
        }
        catch (TaskCanceledException)
        {
            return await errorHandler().ConfigureAwait(false);
        }
        catch (WebException)
        {
            return await errorHandler().ConfigureAwait(false);
        }
    }
}
