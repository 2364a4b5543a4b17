/*
 * Declares one operation that creates an upload task for an API declaration.
 */
namespace Velveno.Hunter.Infrastructure;

public interface ITaskService
{
    void CreateUploadTask(Api.Client.Declaration declaration);
}
