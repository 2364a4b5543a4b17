/*
 * Contract with two operations, each sending a DeclarationDetailsDto: one updates details, the
 * other sends the IA-ready notice.
 */
using System.Threading.Tasks;

namespace Velveno.Hunter.Api.Client
{
    public interface IDeclarationClient
    {
        Task UpdateDetails(DeclarationDetailsDto dto);
        Task NotifyIaReady(DeclarationDetailsDto dto);
    }
}
