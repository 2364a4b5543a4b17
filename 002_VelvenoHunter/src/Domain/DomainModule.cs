/*
 * Marked obsolete; Load has an empty body and does nothing.
 */
namespace Velveno.Hunter.Domain;

[Obsolete]

public class DomainModule
{
    public void Load()
    {
    }
}
