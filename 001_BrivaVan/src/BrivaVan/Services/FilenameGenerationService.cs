/*
 * Builds lower-case .jpg names for captured photos from the 'tg_' prefix, a kind label, the
 * current UTC tick count and a random number from 0 to 3999, e.g. GetIdCardFilename gives
 * 'tg_idcard_<ticks>_<n>.jpg'.
 */
using System;
using BrivaVan.Interfaces;
using BrivaVan.Models.WebService;
using BrivaVan.Settings;

namespace BrivaVan.Services
{
    public class FilenameGenerationService : IFilenameGenerationService
    {
        private const string mainPrefix = "tg_";
        readonly PunchResponseData _punchResponseData;

        public FilenameGenerationService(IConfigurationManager configurationManager)
        {
            _punchResponseData = configurationManager.PunchResponseData;
        }

        public string GetSelfieFilename()
        {
            return $"{mainPrefix}selfie_{DateTime.UtcNow.Ticks.ToString()}_{GetRandomNumber()}.jpg".ToLowerInvariant();
        }

        public string GetIdCardFilename()
        {
            return $"{mainPrefix}IdCard_{DateTime.UtcNow.Ticks.ToString()}_{GetRandomNumber()}.jpg".ToLowerInvariant();
        }

        /// <summary>
        /// Incident and tour names start with 'temp_' and embed the caller's text unchanged apart
        /// from lower-casing.
        /// </summary>
        public string GetIncidentPhotoFilename(string incidentType)
        {
            return $"temp_{mainPrefix}{incidentType}_{DateTime.UtcNow.Ticks.ToString()}_{GetRandomNumber()}.jpg".ToLowerInvariant();
        }

        public string GetTourLocationPhotoFilename(string title)
        {
            return $"temp_{mainPrefix}{title}_{DateTime.UtcNow.Ticks.ToString()}_{GetRandomNumber()}.jpg".ToLowerInvariant();


        }
        static readonly Random _getRandom = new Random();
        public static int GetRandomNumber()
        {
            // System.Random is not thread-safe, so the shared instance is locked; Next(4000)
            // returns 0 to 3999.
            lock (_getRandom)
            {
                return _getRandom.Next(4000);
            }
        }
    }
}
