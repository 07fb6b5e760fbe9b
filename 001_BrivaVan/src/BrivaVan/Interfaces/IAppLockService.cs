/*
 * Declares a registration lock: record a failure time, and read whether registration is locked.
 */
using System;
namespace BrivaVan.Interfaces
{
    public interface IAppLockService
    {
        void SaveRegistrationFailureTime(DateTime dateTime);
        Boolean GetRegistrationLockstatus();
    }
}
