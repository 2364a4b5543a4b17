/*
 * Pairs a string code with a nullable boolean value that can be true, false or null.
 */
namespace Velveno.Hunter.Presenter
{
    public class DpmItem
    {
        public bool? Value { get; set; }
        public string Code { get; set; }
    }
}
