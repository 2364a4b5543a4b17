/*
 * Pairs an optional department code with its full name, both nullable.
 */
using Velveno.Hunter.Api.Client;

namespace Velveno.Hunter.Models;
public class DepartmentData
{
    public string? Code { get; set; }
    public string? FullName { get; set; }
}
