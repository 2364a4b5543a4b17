/*
 * Department payload with a name and a code.
 */
namespace Velveno.Hunter.Api.Client
{
    public class DepartmentDto
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
