using System;

namespace BrivaVan.Services.Common
{
    /// <summary>
    /// A resource of the tenant web API, named by its path under the API root.
    /// </summary>
    public sealed class WebAPIRequest
    {
        public static readonly WebAPIRequest Bookings = new WebAPIRequest("bookings");
        public static readonly WebAPIRequest Patients = new WebAPIRequest("patients");
        public static readonly WebAPIRequest Attendance = new WebAPIRequest("attendance");

        private WebAPIRequest(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The resource's URI under baseUrl, e.g. "https://host/v1.0/" + Bookings, 25, 25,
        /// "StartTime" gives "https://host/v1.0/bookings?limit=25&amp;offset=25&amp;orderBy=StartTime".
        /// </summary>
        public static Uri GetWebApiUri(string baseUrl, WebAPIRequest request, int limit, int offset, string orderBy)
        {
            return new Uri($"{GetWebApiUri(baseUrl, request)}?limit={limit}&offset={offset}&orderBy={Uri.EscapeDataString(orderBy)}");
        }

        /// <summary>
        /// The resource's URI under baseUrl, with no query.
        /// </summary>
        public static Uri GetWebApiUri(string baseUrl, WebAPIRequest request)
        {
            return new Uri(new Uri(baseUrl), request.Path);
        }
    }
}
