/*
 * Supplies the current local clock time through the IDateTimeService abstraction.
 */
namespace Velveno.Hunter.Infrastructure
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime GetDateTime()
        {
            return DateTime.Now;
        }
    }
}
