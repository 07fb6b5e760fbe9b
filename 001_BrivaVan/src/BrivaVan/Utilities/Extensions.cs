using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Settings;

namespace BrivaVan.Utilities
{
    /// <summary>
    /// Shared checks and conversions of input text, versions, dates and form questions.
    /// </summary>
    public static class Extensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Compares dotted versions part by part as numbers, a missing or non-numeric part counting
        /// as 0: returns 0 when equal, 1 when otherVersion is greater, 2 when version is greater.
        /// For example "2.1.0" against "2.0.5" gives 2, and "2.1.0" against "" (none stored) gives 2.
        /// </summary>
        public static int IsAppVersionGreaterThan(this string version, string otherVersion)
        {
            var parts = VersionParts(version);
            var otherParts = VersionParts(otherVersion);
            for (int i = 0; i < Math.Max(parts.Length, otherParts.Length); i++)
            {
                var part = i < parts.Length ? parts[i] : 0;
                var otherPart = i < otherParts.Length ? otherParts[i] : 0;
                if (part != otherPart)
                {
                    return part > otherPart ? 2 : 1;
                }
            }
            return 0;
        }

        private static long[] VersionParts(string version)
        {
            return (version ?? string.Empty).Split('.').Select(p => long.TryParse(p, out var n) ? n : 0).ToArray();
        }

        /// <summary>
        /// True when the system version's major number is 13 or more, e.g. "13.4.1".
        /// </summary>
        public static bool IsIOS13Plus(this string systemVersion) => MajorVersion(systemVersion) >= 13;

        public static bool IsIOS14Plus(this string systemVersion) => MajorVersion(systemVersion) >= 14;

        private static long MajorVersion(string version) => VersionParts(version)[0];

        /// <summary>
        /// A PIN is one or more digits; shorter ones are padded to the configured length later.
        /// </summary>
        public static bool IsValidPin(this string pin) => IsDigits(pin);

        /// <summary>
        /// A SIN is one to length digits and is not the duress code, which raises an SOS instead.
        /// </summary>
        public static bool IsValidSin(this string sin, int length, long duressCode)
        {
            return IsDigits(sin) && sin.Length <= length && !(long.TryParse(sin, out var number) && number == duressCode);
        }

        private static bool IsDigits(string value) => !string.IsNullOrEmpty(value) && value.All(char.IsDigit);

        public static bool IsValidPassword(this string password) => !string.IsNullOrWhiteSpace(password);

        public static bool isValidUsername(this string username) => !string.IsNullOrWhiteSpace(username);

        /// <summary>
        /// The company code the device registers with.
        /// </summary>
        public static bool IsValidObnedorCode(this string obnedorCode) => !string.IsNullOrWhiteSpace(obnedorCode);

        public static bool IsValidEmailAddress(this string emailAddress)
        {
            return emailAddress != null && Regex.IsMatch(emailAddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// An absolute http or https address.
        /// </summary>
        public static bool IsValidUrl(this string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// "#RRGGBB", e.g. "#1A2B3C".
        /// </summary>
        public static bool IsValidHtmlColorCode(this string colorCode)
        {
            return colorCode != null && Regex.IsMatch(colorCode, "^#[0-9A-Fa-f]{6}$");
        }

        /// <summary>
        /// "#RRGGBB" or, with opacity, "#AARRGGBB".
        /// </summary>
        public static bool IsValidHtmlColorCodeWithOpacity(this string colorCode)
        {
            return colorCode != null && Regex.IsMatch(colorCode, "^#([0-9A-Fa-f]{2})?[0-9A-Fa-f]{6}$");
        }

        public static bool IsNotEmptyOrNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// Keeps letters and digits only, e.g. "Gate 2 (north)" gives "Gate2north".
        /// </summary>
        public static string RemoveSpecialChars(this string value)
        {
            return new string((value ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// Pads with leading zeros to the length, e.g. "42" with 4 gives "0042".
        /// </summary>
        public static string AddLeadingZeroInPin(this string pin, int length) => pin.PadLeft(length, '0');

        public static string AddLeadingZeroInSin(this string sin, int length) => sin.PadLeft(length, '0');

        public static string FirstCharToUpper(this string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Turns a schema version into the suffix of its versioned class, e.g. "1.0.0" gives "1_0_0".
        /// </summary>
        public static string VersionToVersionName(this string version) => version.Replace('.', '_');

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static double ConvertToUnixTimestamp(this DateTime dateTime) => (dateTime - UnixEpoch).TotalSeconds;

        /// <summary>
        /// The UTC time of a ConvertToUnixTimestamp value.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(this double timestamp) => UnixEpoch.AddSeconds(timestamp);

        /// <summary>
        /// False for null as well as for an empty sequence.
        /// </summary>
        public static bool IsAny<T>(this IEnumerable<T> source) => source != null && source.Any();

        /// <summary>
        /// A question with a saved answer is Answered; one without is UnansweredMandatory or
        /// UnansweredNonMandatory by its Mandatory flag, as MandatoryAnswersWorkflow counts them.
        /// </summary>
        public static void UpdateQuestionStatus(this QuestionItem questionItem)
        {
            questionItem.QuestionStatus = questionItem.SubmissionValue != null
                ? QuestionStatus.Answered
                : questionItem.Mandatory ? QuestionStatus.UnansweredMandatory : QuestionStatus.UnansweredNonMandatory;
        }
    }
}
