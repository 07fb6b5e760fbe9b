/*
 * Decides whether a signed URL's access has lapsed by reading the expiry in its "se" query
 * parameter, and counts it as expired one minute before that time.
 */
using System;
using System.Net;
using System.Web;
using Xamarin.Forms;

namespace BrivaVan.Utilities
{
    public static class AccessKeyExpirationValidator
    {
        public static bool IsAccessExpired(string url)
        {
            var uri = new Uri(url);
            var query = HttpUtility.ParseQueryString(uri.Query);
            var expiryString = WebUtility.UrlDecode(query["se"]);
            // A missing "se" value reaches Parse as null and throws.
            var expiryDateTime = DateTimeOffset.Parse(expiryString).UtcDateTime;

            var isExpired = DateTime.UtcNow > expiryDateTime.AddMinutes(-1);

            return isExpired;
        }
    }
}
