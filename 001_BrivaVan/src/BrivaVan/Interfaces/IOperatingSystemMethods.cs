/*
 * Platform contract for closing the app, mock-location and root checks, version text, and two
 * overlay factories returned as Func<object>.
 */
using System;

namespace BrivaVan.Interfaces
{
    public interface IOperatingSystemMethods
    {
        void CloseApp();
        bool IsMockLocationEnabled();
        bool IsMockLocationOn();
        bool IsDeviceRooted();
        string GetVersionName();
        Func<object> GetSelfieOverlay();
        Func<object> GetIdBadgeOverlay();
    }
}
