/*
 * Declares a single method returning a DateTime, so callers can swap its source.
 */
namespace Velveno.Hunter.Infrastructure;

public interface IDateTimeService
{
    DateTime GetDateTime();
}
