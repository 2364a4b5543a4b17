/*
 * Contract that fetches reporting for one season, optionally narrowed to a department code, as a
 * raw HTTP response.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IDataExportClient
    {
        Task<HttpResponseMessage> GetReporting(string season, string departmentCode = null);
    }
}
