/*
 * Declares starting, stopping and timing synchronization, with an optional forced pull and a
 * completion event.
 */
namespace Velveno.Hunter.Infrastructure;

public interface ISynchronizationService
{
    event EventHandler<EventArgs> SynchronizationCompleted;

    void StartService();

    void StopService();

    Task<bool> SynchroAsync(bool forcePull = false);

    void StartTimer();
}
