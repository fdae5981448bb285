using Newtonsoft.Json;
using PelnoRio.Core.Helpers;
using System;
using System.Collections.Generic;

namespace PelnoRio.Core.Models.API
{
    [MvvmCross.Preserve(AllMembers = true)]
    public class LicenseResponseModel
    {
        /// <summary>
        /// Json.NET leaves Data null when the payload has no data key.
        /// </summary>
        [JsonProperty("data")]
        public DataModel Data { get; set; }

        [MvvmCross.Preserve(AllMembers = true)]
        public class DataModel
        {
            [JsonProperty("ignoreAppLicenses")]
            public bool IgnoreAppLicenses { get; set; }

            [JsonProperty("appIDs")]
            public List<AppIdModel> AppIds { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class AppIdModel
        {
            [JsonProperty("appID")]
            public string AppId { get; set; }

            /// <summary>
            /// Parsed only as day.month.four-digit year.
            /// </summary>
            [JsonProperty("expiredDate")]
            [JsonConverter(typeof(DateFormatConverter), "dd.MM.yyyy")]
            public DateTime ExpiredDate { get; set; }
        }
    }

    /// <summary>
    /// Represents the necessary informations to display and operate in protected areas of the app.
    /// Currently, the license indicates that the main app is allowed to be started for the user.
    /// Each of the other properties inside the model indicate if the user has also licenses for
    /// additional applications.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public struct LicenseModel : IEquatable<LicenseModel>
    {
        /// <summary>
        /// Equal to default(LicenseModel), since every flag is false.
        /// </summary>
        public static LicenseModel NoLicense = new LicenseModel(false, false, false, false);
        
        /// <summary>
        /// Returns wheter or not the main application is valid for use by the given user
        /// </summary>
        public bool IsValid { get; }
        
        /// <summary>
        /// Returns whether or not the current user is able to use the PelnoRio App
        /// </summary>
        public bool WerkstattApp { get; }

        /// <summary>
        /// Returns whether or not the current user is able to use the PelnoRio Construction Manager App
        /// </summary>
        public bool WerkstattConstructionManagerApp { get; }

        /// <summary>
        /// Returns whether or not the current user is able to use the Seldenor GPS App
        /// </summary>
        public bool GpsApp { get; }

        /// <summary>
        /// With isValid false, every add-on flag must be false too, or the constructor throws. With
        /// isValid true, the add-ons are taken as given.
        /// </summary>
        public LicenseModel(bool isValid, bool werkstattApp, bool werkstattConstructionManagerApp, bool gpsApp)
        {
            if (isValid) {
                IsValid = true;
                WerkstattApp = werkstattApp;
                WerkstattConstructionManagerApp = werkstattConstructionManagerApp;
                GpsApp = gpsApp;
            } else {
                if (werkstattApp || werkstattConstructionManagerApp || gpsApp)
                    throw new ArgumentException("When the main app is isValid, no additional applications can be valid");

                IsValid = WerkstattApp = WerkstattConstructionManagerApp = GpsApp = false;
            }
        }

        /// <summary>
        /// The multiplications wrap on overflow under C#'s default unchecked arithmetic. Keep this
        /// and Equals in step when adding a flag.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 673588154;
            hashCode = hashCode * -1521134295 + IsValid.GetHashCode();
            hashCode = hashCode * -1521134295 + WerkstattApp.GetHashCode();
            hashCode = hashCode * -1521134295 + WerkstattConstructionManagerApp.GetHashCode();
            hashCode = hashCode * -1521134295 + GpsApp.GetHashCode();
            return hashCode;
        }

        public override bool Equals(object obj)
        {
            // A boxed LicenseModel compares by its flags. Null or any other type gives false.
            if (obj is LicenseModel) {
                LicenseModel other = (LicenseModel)obj;
                return Equals(other);
            }

            return false;
        }

        public static bool operator ==(LicenseModel left, LicenseModel right) => left.Equals(right);

        public static bool operator !=(LicenseModel left, LicenseModel right) => !left.Equals(right);

        public bool Equals(LicenseModel other) => IsValid == other.IsValid
                                               && WerkstattApp == other.WerkstattApp
                                               && WerkstattConstructionManagerApp == other.WerkstattConstructionManagerApp
                                               && GpsApp == other.GpsApp;
    }
}
