/*
 * Checks how the license service turns the license server's JSON into a LicenseModel of four
 * flags. Each answer is served by its own AppHarness, whose FakeServer routes the license URL for
 * address number 4711 and a fixed user GUID, and the service is asked with a login answer carrying
 * that number and GUID. A second test shows a login without any GUID is rejected with
 * ArgumentException.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Services.UserAuth;
using Xunit;

namespace PelnoRio.Tests
{
    public class LicenseValidationServiceTests
    {
        /// <summary>
        /// Static, so the route key and the login answer use the same GUID and the service's
        /// request matches the route.
        /// </summary>
        private static readonly Guid UserGuid = Guid.NewGuid();

        /// <summary>
        /// A new harness per answer keeps each call apart; it is disposed when the method returns,
        /// after the await has finished.
        /// </summary>
        private static async Task<LicenseModel> LicenseFor(string answer)
        {
            using var app = new AppHarness();
            // Key in FakeServer's host-plus-path form; any query string the service adds is not
            // part of the match.
            app.Server.Routes[$"licenses.example/workspace/4711/{UserGuid}/Licenseinfos"] = _ => FakeServer.Json(answer);
            return await app.Resolve<ILicenseValidationService>().GetsLicenseAsync(new LoginResponseModel { Data = new LoginResponseModel.DataModel { AdrNr = 4711, Guid = new[] { UserGuid } } });
        }

        [Fact]
        public async Task LicenceAnswersBecomeFlags()
        {
            // A date one year ahead in the dd.MM.yyyy form the answers use, so that entry stays
            // unexpired whenever the test runs, while 31.12.2000 is always past.
            var future = DateTime.Now.AddYears(1).ToString("dd.MM.yyyy");

            // ignoreAppLicenses true yields every flag set, even with no app entries.
            Assert.Equal(new LicenseModel(true, true, true, true), await LicenseFor("{\"data\":{\"ignoreAppLicenses\":true,\"appIDs\":[]}}"));
            Assert.Equal(new LicenseModel(true, false, false, true), await LicenseFor(
                $"{{\"data\":{{\"appIDs\":[{{\"appID\":\"V_WQ_APP\",\"expiredDate\":\"31.12.2000\"}},{{\"appID\":\"V_GPS\",\"expiredDate\":\"{future}\"}}]}}}}"));
            // An unknown app ID, ignoreAppLicenses false with no entries, and null data all end as
            // NoLicense.
            Assert.Equal(LicenseModel.NoLicense, await LicenseFor($"{{\"data\":{{\"appIDs\":[{{\"appID\":\"OTHER\",\"expiredDate\":\"{future}\"}}]}}}}"));
            Assert.Equal(LicenseModel.NoLicense, await LicenseFor("{\"data\":{\"ignoreAppLicenses\":false,\"appIDs\":[]}}"));
            Assert.Equal(LicenseModel.NoLicense, await LicenseFor("{\"data\":null}"));
        }

        [Fact]
        public async Task UserWithoutGuidIsRejectedBeforeAnyCall()
        {
            // The first constructor argument is null, so the expected ArgumentException shows the
            // GUID check comes before that dependency is touched.
            var service = new LicenseValidationService(null, NullLogger<LicenseValidationService>.Instance);
            await Assert.ThrowsAsync<ArgumentException>(() => service.GetsLicenseAsync(new LoginResponseModel { Data = new LoginResponseModel.DataModel { Guid = new Guid[0] } }));
        }
    }
}
