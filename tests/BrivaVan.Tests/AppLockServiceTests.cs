/*
 * Runs AppLockService over in-memory properties to show that five registration failures within an
 * hour lock registration, and that failures older than the hour do not count toward the lock.
 */
using System;
using System.Collections.Generic;
using BrivaVan.Interfaces;
using BrivaVan.Services;
using Xunit;

namespace BrivaVan.Tests
{
    public class AppLockServiceTests
    {
        /// <summary>
        /// A dictionary holds the properties, so each service built by NewService starts with no
        /// failure history; GetDeviceId returns null.
        /// </summary>
        class Properties : IApplicationProperties
        {
            readonly Dictionary<string, object> _values = new Dictionary<string, object>();
            public void SaveProperty(string key, object value, bool isFlushRequired = true) => _values[key] = value;
            public object GetValueForKey(string key) => _values.TryGetValue(key, out var v) ? v : null;
            public object GetValueForKeyWithDefault(string key, object defaultValue, bool isFlushRequired = true) => GetValueForKey(key) ?? defaultValue;
            public bool ContainsKey(string key) => _values.ContainsKey(key);
            public void Delete(string key) => _values.Remove(key);
            public void SaveAllProperties() { }
            public string GetDeviceId() => null;
        }

        static AppLockService NewService() => new AppLockService(new Properties(), new LoggingService());

        [Fact]
        public void Five_failures_within_the_hour_lock_registration()
        {
            var service = NewService();
            for (int i = 0; i < 4; i++) service.SaveRegistrationFailureTime(DateTime.UtcNow);
            Assert.False(service.GetRegistrationLockstatus());

            // Four failures leave registration unlocked; a fifth at the same time turns the lock
            // on.
            service.SaveRegistrationFailureTime(DateTime.UtcNow);
            Assert.True(service.GetRegistrationLockstatus());
        }

        [Fact]
        public void A_failure_after_the_hour_starts_a_new_count()
        {
            var service = NewService();
            // These four failures are two hours old, so with the fresh one only a single failure
            // falls inside the hour.
            for (int i = 0; i < 4; i++) service.SaveRegistrationFailureTime(DateTime.UtcNow.AddHours(-2));
            service.SaveRegistrationFailureTime(DateTime.UtcNow);
            Assert.False(service.GetRegistrationLockstatus());
        }
    }
}
