/*
 * Gives the week number from the French calendar with weeks starting on Monday, so week 1 is the
 * week that contains January 1.
 */
using System.Globalization;

namespace Velveno.Hunter.Infrastructure;

public static class DateTimeExtensions
{
	public static int GetWeekOfYear(this DateTime updatedDate) =>
		new CultureInfo("fr-FR").Calendar.GetWeekOfYear(updatedDate, CalendarWeekRule.FirstDay, DayOfWeek.Monday);

}
