/*
 * Contract for sharing a title, a message and an image drawn from a ZXing bit matrix.
 */
using System.Threading.Tasks;
using ZXing;
using ZXing.Common;

namespace Velveno.Hunter.Infrastructure;

public interface IShareService
{
    Task Share(string title, string message, BitMatrix bitMatrix);
}
