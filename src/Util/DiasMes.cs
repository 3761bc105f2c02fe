/*
 * Gives month bounds at midnight. The last day is the next month's first minus one day, so a
 * leap-year February date gives the 29th.
 */
using System;

namespace Util
{
    public class DiasMes
    {
        public DateTime GetFirstDayOfMonth(DateTime fecha)
        {
            return new DateTime(fecha.Year, fecha.Month, 1);
        }

        public DateTime GetLastDayOfMonth(DateTime fecha)
        {
            return GetFirstDayOfMonth(fecha).AddMonths(1).AddDays(-1);
        }
    }
}
