/*
 * Reply of SendNewSmsCode, holding MaskedPhone and an outcome code.
 */
namespace Velveno.Identity.Api.Client
{
    public class SendSmsCodeResult
    {
        public string MaskedPhone { get; set; }

        public AuthenticationResultType Result { get; set; }
    }
}
