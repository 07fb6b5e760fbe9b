/*
 * Single-bit flags; Component | PayDetails | EmployeeSchedule equals 13.
 */
using System;

namespace BrivaVan.Models.Config
{
    [Flags]
    public enum ReportsAccessFlags
    {
        Component = 1,
        EmployeeDetails = 2,
        PayDetails = 4,
        EmployeeSchedule = 8
    }
}
