/*
 * Checks that a signed blob URL's expiry, read from its se query value, counts as passed from one
 * minute before the stated time.
 */
using System;
using System.Net;
using BrivaVan.Utilities;
using Xunit;

namespace BrivaVan.Tests
{
    public class AccessKeyExpirationValidatorTests
    {
        static string SasUrl(DateTime expiry) =>
            "http://127.0.0.1:5080/blob/photos/a.jpg?sv=1&se=" + WebUtility.UrlEncode(expiry.ToString("yyyy-MM-ddTHH:mm:ssZ")) + "&sig=x";

        [Fact]
        public void A_token_counts_as_expired_from_one_minute_before_its_expiry()
        {
            Assert.True(AccessKeyExpirationValidator.IsAccessExpired(SasUrl(DateTime.UtcNow.AddHours(-1))));
            // Thirty seconds ahead falls inside the one-minute margin, so it already counts as
            // expired; ten minutes ahead does not.
            Assert.True(AccessKeyExpirationValidator.IsAccessExpired(SasUrl(DateTime.UtcNow.AddSeconds(30))));
            Assert.False(AccessKeyExpirationValidator.IsAccessExpired(SasUrl(DateTime.UtcNow.AddMinutes(10))));
        }
    }
}
