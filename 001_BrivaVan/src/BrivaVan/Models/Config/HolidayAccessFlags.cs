/*
 * Flags with four single-bit members; HolidayAdd | HolidayCancel equals 6.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum HolidayAccessFlags
    {
        Component = 1,
        HolidayAdd = 2,
        HolidayCancel = 4,
        HolidayEntitlement = 8
    }
}
