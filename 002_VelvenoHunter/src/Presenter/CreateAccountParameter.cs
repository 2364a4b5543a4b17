/*
 * Holds a login, birthday and password as plain, unvalidated strings.
 */
namespace Velveno.Hunter.Presenter
{
    public class CreateAccountParameter
    {
        public string Login { get; set; }
        public string Birthday { get; set; }
        public string Password { get; set; }
    }
}
