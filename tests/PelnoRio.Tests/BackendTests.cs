using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PelnoRio.Core.Adapters;
using PelnoRio.Core.Helpers;
using PelnoRio.Core.Models.API;
using PelnoRio.Core.Models.API.Reports;
using PelnoRio.Core.Services.API;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace PelnoRio.Tests
{
    /// <summary>
    /// The Backend stand-in's own rules, asked through the app's API classes on a free loopback
    /// port, with the settings a sign-in would leave and the fixed addresses pointed at it.
    /// </summary>
    public class BackendTests : IAsyncLifetime, INativeHttpAdapter
    {
        private WebApplication _backend;

        public HttpMessageHandler HttpMessageHandler { get; } = new HttpClientHandler();
        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(10);
        public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(10);

        public async Task InitializeAsync()
        {
            _backend = Backend.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _backend.StartAsync();
        }

        public async Task DisposeAsync() => await _backend.DisposeAsync();

        private (IApiService, ISettingsAdapter) SignedIn(string password)
        {
            var settings = new SettingsAdapter(new InMemorySettings(), new InMemorySettings()) { ServicesBaseURL = _backend.Urls.First() };
            var answer = new LoginResponseModel { Data = new LoginResponseModel.DataModel { Username = "max", AdrNr = 4711, DblibWebSrvcURI = _backend.Urls.First() } };
            var usergroup = new UsergroupResponseModel { Data = new UsergroupResponseModel.DataModel { ValueText = "Werkstatt" } };
            settings.SaveUserInformation("max", password, answer, new LoginResponseModel.DomainModel { Name = "DEMO" }, usergroup);
            var http = new HttpClientService(new JsonConverterService(), this, new DeviceInfoImplementation(), new AppInfoImplementation());
            return (new ApiService(http, new SeldenorUriBuilder(settings)), settings);
        }

        [Fact]
        public async Task WrongBasicAuthIsUnauthorized()
        {
            var (api, settings) = SignedIn("wrong");
            Assert.Equal(HttpStatusCode.Unauthorized, (await Assert.ThrowsAsync<HttpRequestException>(() => api.GetMachinesAsync(settings))).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Assert.ThrowsAsync<HttpRequestException>(() =>
                api.GetCurrentPositionAsync(settings.SeldenorAdrNr, settings.Login, settings.Password, settings.SeldenorDomain))).StatusCode);

            (api, settings) = SignedIn("Werkstatt-24");
            Assert.Contains(await api.GetMachinesAsync(settings), m => m.Inr == "M200");
            Assert.Equal(0, (await api.GetCurrentPositionAsync(settings.SeldenorAdrNr, settings.Login, settings.Password, settings.SeldenorDomain)).StatusCode);
        }

        [Fact]
        public async Task SubmittedReportShowsInHistoryAndPlannedMaintenance()
        {
            var (api, settings) = SignedIn("Werkstatt-24");
            var planned = Guid.Parse("7a4d2e9c-1b8f-4c3a-9e6d-5f0b3a8c2d17");
            var report = new ReportSubmitRequestModel
            {
                Inr = "M200", Date = new DateTime(2024, 5, 21), Status = "Ausführung", Text = "Bolzen ersetzt", Activity = "Reparatur",
                ZaehlerstandH = 1333.7m, Place = "", ConstructionSite = 4712, Guid = Guid.NewGuid(), Guid2 = planned,
                Materials = new[] { new MaterialSubmitRequestModel { Inr = "E-1", Menge = 2.5m } },
                Personal = new[] { new PersonalSubmitRequestModel { InrPers = "P1", InrFunk = "F1", Std = 4.5m, Lsta = 100, LstaGroup = "1" } },
                Zeit = new[] { new TimeReportingRequestModel { InrPers = "P1", Lsta = 100, LstaGroup = 1, ZeitVon = TimeSpan.FromHours(7), ZeitBis = TimeSpan.FromHours(11.5), Menge = 4.5m } },
                Checklist = new[] { new ActivityChecklistRequestItemModel { Group = "2", Text = "Bremsen geprüft", IsChecked = true } },
            };

            Assert.True((await api.PostReportAsync(report, settings)).Successful);
            Assert.Contains(await api.GetMaintenanceHistoryAsync(settings, "M200"),
                h => h.Date == report.Date && h.Text == "Bolzen ersetzt" && h.Hours == 1333 && h.Interval == "12 Monate");
            Assert.Equal("Ausführung", (await api.GetPlannedServicesAsync(settings)).Single(p => p.Guid == planned).Status);

            report.Personal[0].InrFunk = "E-1";
            var refused = await api.PostReportAsync(report, settings);
            Assert.False(refused.Successful);
            Assert.Contains("E-1", refused.Message);
        }
    }
}
