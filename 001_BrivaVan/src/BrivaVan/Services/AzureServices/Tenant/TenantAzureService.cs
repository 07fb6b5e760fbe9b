using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaVan.DataModels.Tenant;
using BrivaVan.Services.Common;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BrivaVan.Services.AzureServices.Tenant
{
    public partial class TenantAzureService : HttpPollyBase
    {
        /// <summary>
        /// Default Login for the web service. The front end is yet to cater for user level authorisation, so we have to login
        /// using the base credentials only.
        /// </summary>
        public async Task<string> DefaultLogin()
        {
            // Every caller signs in with this one fixed account. Whatever LoginUserCommon returns
            // is passed back unchanged.
            LoginRequest request = new LoginRequest() { UserName = "admin", Password = "<password>" };
            return await LoginUserCommon(request);
        }


        /// <summary>
        /// Obtains a list of bookings for this clinic/tenant. Validation is performed to ensure that this user
        /// has valid credentials before returning the data. If the user is not authorized, this will throw an exception.
        /// </summary>
        /// <returns>List of bookings in the current tenant database, including the booking status</returns>
        public async Task<List<BookingForList>> GetBookingsForStaffAsync()
        {
            // Asks for up to 125 bookings from offset 0 instead of the default 25. Bookings past
            // the 125th need another call with an offset.
            return await GetBookingsForList(WebAPIRequest.Bookings, 125);
        }

        /// <summary>
        /// Gets the total count of patients in this clinic/tenant.
        /// </summary>
        public async Task<int> GetPatientCountAsync()
        {
            return await GetCountCommon(WebAPIRequest.Patients);
        }

        /// <summary>
        /// Records a clinic entrance for this patient.
        /// </summary>
        public async Task RecordPatientEntranceAsync(int patientID)
        {
            // Entrance and exit post the same Attendance shape to the same endpoint. Only
            // IsEntering differs.
            Attendance attendance = new Attendance();
            attendance.PatientID = patientID;
            attendance.IsEntering = true;
            // Any response body is discarded. A failed post surfaces only through whatever
            // PostCommon raises.
            await PostCommon<object>(WebAPIRequest.Attendance, attendance);
        }

        /// <summary>
        /// Records a clinic exit for this patient.
        /// </summary>
        public async Task RecordPatientExitAsync(int patientID)
        {
            Attendance attendance = new Attendance();
            attendance.PatientID = patientID;
            // Set explicitly even though false is the default, so the exit does not depend on the
            // initializer.
            attendance.IsEntering = false;
            await PostCommon<object>(WebAPIRequest.Attendance, attendance);
        }
    }
}
