using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaVan.DataModels.Tenant;
using BrivaVan.Services.Common;
using Xamarin.Forms;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BrivaVan.Services.AzureServices.Tenant
{
    public partial class TenantAzureService
    {
        /// <summary>
        /// Makes an API call and returns a list of bookings from the web API.
        /// </summary>
        /// <param name="limit">Number of records to return, defaults to 25</param>
        public async Task<List<BookingForList>> GetBookingsForList(WebAPIRequest webApiRequest, int limit = 25, int offset = 0)
        {
            // The sort key gives the limit and offset a fixed order. For example, limit 25 with
            // offset 25 asks for bookings 26 to 50 by StartTime.
            string orderByProperty = "StartTime"; // Key Property Name in base class

            // Get the URI for the controller action
            Uri uri = Common.WebAPIRequest.GetWebApiUri(BaseAPIUrl, webApiRequest, limit, offset, orderByProperty);

            // Make the call and return the data
            return await GetCommon<List<BookingForList>>(uri);
        }
    }
}
