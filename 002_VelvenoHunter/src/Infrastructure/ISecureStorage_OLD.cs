/*
 * Declares asynchronous set and get of string values by key, plus removal.
 */
namespace Velveno.Hunter.Infrastructure;

public interface ISecureStorage_OLD
{
    Task SetAsync(string key, string value);

    Task<string> GetAsync(string key);

    void RemoveAll();

    bool Remove(string key);
}
