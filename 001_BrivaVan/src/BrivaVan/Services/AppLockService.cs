/*
 * Tracks failed registrations in application properties and reports registration as locked once
 * five failures fall within 3600 timestamp units of the failure that opened the current window.
 * SaveRegistrationFailureTime records each failure and GetRegistrationLockstatus reads the same
 * two keys, 'RegistrationFailureTime' (stored as a string) and 'FailureCount' (stored as an int).
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Settings;
using BrivaVan.Utilities;

namespace BrivaVan.Services
{
    public class AppLockService : IAppLockService
    {
        readonly IApplicationProperties _applicationProperties;
        readonly ILoggingService _loggingService;
        public AppLockService(IApplicationProperties applicationProperties,
                              ILoggingService loggingService)
        {
            _applicationProperties = applicationProperties;
            _loggingService = loggingService;
        }
        public void SaveRegistrationFailureTime(DateTime dateTime)
        {
            // GetRegistrationLockstatus measures from DateTime.UtcNow, so the time passed here
            // needs to be UTC for the two to agree.
            var currentTime = dateTime.ConvertToUnixTimestamp();
            double registrationFailureTime = 0;

            if (_applicationProperties.ContainsKey("RegistrationFailureTime"))
            {
                registrationFailureTime = double.Parse((string)_applicationProperties.GetValueForKey("RegistrationFailureTime"));
            }

            // With no stored time the start is 0, so the first failure always opens a new window;
            // the start is saved only when a window opens, so later failures inside it do not move
            // it.
            if ((currentTime - registrationFailureTime) > 3600)
            {
                _applicationProperties.SaveProperty("RegistrationFailureTime", currentTime.ToString(), true);
                IncreaseFailureCount(true);
            }
            else
            {
                IncreaseFailureCount(false);
            }
        }

        void IncreaseFailureCount(bool resetCount)
        {
            int failureCount = 0;
            // resetCount ignores the stored count, so a new window starts at 1.
            if (_applicationProperties.ContainsKey("FailureCount") && !resetCount)
            {
                failureCount = (int)_applicationProperties.GetValueForKey("FailureCount");
            }
            failureCount += 1;
            _loggingService.Info($"Registration failure count : {failureCount}");
            _applicationProperties.SaveProperty("FailureCount", failureCount, true);
        }

        public bool GetRegistrationLockstatus()
        {
            var currentTime = DateTime.UtcNow.ConvertToUnixTimestamp();
            double registrationFailureTime = 0;

            if (_applicationProperties.ContainsKey("RegistrationFailureTime"))
            {
                registrationFailureTime = double.Parse((string)_applicationProperties.GetValueForKey("RegistrationFailureTime"));
            }

            // Example: a window opened at T with five failures by T+600 reports locked until more
            // than 3600 has passed since T, then unlocked although the count still reads 5.
            if ((currentTime - registrationFailureTime) > 3600)
            {
                return false;
            }
            else if (_applicationProperties.ContainsKey("FailureCount") && (int)_applicationProperties.GetValueForKey("FailureCount") >= 5)
            {
                return true;
            }

            return false;
        }
    }
}
