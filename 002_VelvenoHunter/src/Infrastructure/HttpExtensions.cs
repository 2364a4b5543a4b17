using System.Net;

namespace Velveno.Hunter.Infrastructure;
/// <summary>
/// Network errors, timeouts and cancellations are passed to the handler; other exceptions still
/// propagate.
/// </summary>
public static class HttpExtensions
{
    public static async Task<T> CatchErrorHttpHandler<T>(this Task<T> task, Func<Task<T>> errorHandler)
    {
        try
        {
            var result = await task.ConfigureAwait(false);
            return result;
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
