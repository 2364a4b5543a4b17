using System.Threading.Tasks;
using ZXing;
using ZXing.Common;

namespace Velveno.Hunter.Infrastructure;

public interface IShareService
{
    Task Share(string title, string message, BitMatrix bitMatrix);
}
