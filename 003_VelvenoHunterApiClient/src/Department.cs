/*
 * Synchronized department entity holding a name and code.
 */
namespace Velveno.Hunter.Api.Client
{
    public class Department : SynchroEntity
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
