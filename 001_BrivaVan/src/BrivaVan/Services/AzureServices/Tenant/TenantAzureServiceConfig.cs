using System;
using Xamarin.Forms;
using BrivaVan.DataModels.Tenant;
using System.Net.Http;
using BrivaVan.Services.Common;

namespace BrivaVan.Services.AzureServices.Tenant
{
    public partial class TenantAzureService
    {
        // URL of backend API, populates during Constructor.
        public string BaseAPIUrl { get; private set; }






        #region Dev Settings

        /// <summary>
        /// Sets the API base URL, by checking the build type. The developer can dictate which URL is best for them here.
        /// While debugging, you can set the azure server name of your choice, for testing back-end changes. You can also
        /// revert it back the existing clinic azure database.
        /// </summary>
        private void SetBaseUrlFromBuildType()
        {
            // Debug build, set your own base API url in the "if" block. Otherwise, maintain the test database.
            if (AppVersion.IsDEBUG)
            {
                // Both build types use the same URL here. Only a debug build also calls
                // SetDevLogin.
                BaseAPIUrl = "https://tenant-webapi.example/v1.0/";
                SetDevLogin(); // Enables test login - refer to SetDevLogin method in this class.
            }
            // Release build, leave this alone.
            else if (AppVersion.IsRELEASE)
            {
                BaseAPIUrl = "https://tenant-webapi.example/v1.0/";
            }
            else
            {
                // Thrown when AppVersion reports neither build type. BaseAPIUrl would otherwise
                // stay unset, and every request URI is built from it.
                throw new Exception("Unable to decipher build type!");
            }
        }

        #endregion
    }
}
