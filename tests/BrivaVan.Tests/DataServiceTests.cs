/*
 * Exercises DataService against SQLite files in a fresh temporary folder, with a fake
 * configuration that names the site database site501.db3 and the cache database cache.db3. Each
 * test writes rows straight into the site file through Sync, the way a sync would leave them. It
 * then checks what the service's queries return: available tours, open incidents, translated
 * reasons, versioned writes, and cached form submissions and photos. The last test instead starts
 * the whole app on the folder twice, to check that application properties outlive a restart.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BrivaVan.Data;
using BrivaVan.Host;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.NonSync;
using BrivaVan.Services;
using BrivaVan.Settings;
using BrivaVan.Wrapper;
using Plugin.Multilingual;
using Plugin.Multilingual.Abstractions;
using Prism.Ioc;
using SQLite;
using Xunit;

namespace BrivaVan.Tests
{
    /// <summary>
    /// DataService on real SQLite files in a folder of its own: the site database of site501 and
    /// the cache database. Site rows are written beside it, as a sync brings them.
    /// </summary>
    public class DataServiceTests
    {
        /// <summary>
        /// A new Guid per instance, and xUnit builds one instance per test, so no test sees another
        /// test's database files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "brivavan-data-" + Guid.NewGuid().ToString("N"));
        private readonly DataService _data;

        public DataServiceTests()
        {
            Directory.CreateDirectory(_folder);
            // The fake answers only the two members listed; any other member the service reaches
            // throws NotSupportedException with its name, which fails the test. The bool argument
            // picks the file: true gives cache.db3, false gives site501.db3.
            var config = SyncTests.Fake<IConfigurationManager>.Of((name, args) => name switch
            {
                "get_ZumeroUsername" => "site501",
                "GetCurrentAppPath" => Path.Combine(_folder, (bool)args[0] ? "cache.db3" : "site501.db3"),
                _ => throw new NotSupportedException(name)
            });
            _data = new DataService(config, new AutoMapperWrapper(new LoggingService(), config));
        }

        /// <summary>
        /// Must match the path the fake configuration gives for false, since Sync and some tests
        /// open this file directly.
        /// </summary>
        private string SitePath => Path.Combine(_folder, "site501.db3");

        /// <summary>Rows written into the tables the data service made, as a sync writes them.</summary>
        private void Sync(params object[] rows)
        {
            // The result is ignored. The call is there so the data service has opened its site
            // database, whose tables the raw inserts below need, before this second connection
            // writes to it.
            _data.TableExists("UPGRADE_HISTORY");
            // sqlite-net picks each row's table from its runtime type, so one Sync call can mix
            // rows of several tables.
            using var db = new SQLiteConnection(SitePath);
            foreach (object row in rows)
                db.Insert(row);
        }

        /// <summary>
        /// Every helper row belongs to site 501; a test changes SiteId afterwards for a row that
        /// must be elsewhere.
        /// </summary>
        private static ServiceDelivery_TourDefinition Definition(string name, byte tourType) =>
            new ServiceDelivery_TourDefinition { Id = Guid.NewGuid(), SiteId = 501, Name = name, Description = name, TourType = tourType };

        /// <summary>
        /// minutesAgo sets LastUpdated that far in the past, and that fixes the order the incident
        /// queries return: 20 minutes ago sorts before 30.
        /// </summary>
        private static ServiceDelivery_Incidents Incident(int typeId, string title, Guid? tourId, int minutesAgo) =>
            new ServiceDelivery_Incidents { Id = Guid.NewGuid(), SiteId = 501, IncidentTypeId = typeId, Title = title, TourId = tourId, LastUpdated = DateTime.UtcNow.AddMinutes(-minutesAgo) };

        private static ServiceDelivery_IncidentLogs Log(ServiceDelivery_Incidents incident, ServiceDelivery_Status status, int minutesAgo) =>
            new ServiceDelivery_IncidentLogs { Id = Guid.NewGuid(), IncidentId = incident.Id, StatusId = status.Id, LastUpdated = DateTime.UtcNow.AddMinutes(-minutesAgo) };

        private static ServiceDelivery_FailureReasons Reason(string reason, byte tourType, bool inactive = false) =>
            new ServiceDelivery_FailureReasons { Reason = reason, TourType = tourType, Inactive = inactive, LastUpdated = DateTime.UtcNow };

        [Fact]
        public void Available_tours_are_the_sites_active_ones_of_their_kind_with_this_dutys_unfinished_tour()
        {
            // Only patrol should come back for duty 77. inactive is marked inactive, missed is a
            // scheduled tour whose post time passed an hour ago, elsewhere belongs to site 502,
            // and audit is of the other tour type.
            var patrol = Definition("Patrol", 0);
            var audit = Definition("Kitchen audit", 1);
            var inactive = Definition("Closed wing", 0);
            inactive.Inactive = true;
            var missed = Definition("Late patrol", 0);
            missed.Scheduling = true;
            missed.PostTime = DateTime.UtcNow.AddHours(-1);
            var elsewhere = Definition("Other site", 0);
            elsewhere.SiteId = 502;
            // started is this duty's unfinished tour on patrol. otherDuty is an earlier tour of
            // audit under duty 76, which must not be picked up for duty 77.
            var started = new ServiceDelivery_Tour { Id = Guid.NewGuid(), TourDefinitionId = patrol.Id, DutyId = 77, EmployeeId = 1001, StartDate = DateTime.UtcNow.AddMinutes(-5) };
            var otherDuty = new ServiceDelivery_Tour { Id = Guid.NewGuid(), TourDefinitionId = audit.Id, DutyId = 76, EmployeeId = 1001, StartDate = DateTime.UtcNow.AddDays(-1) };
            Sync(patrol, audit, inactive, missed, elsewhere, started, otherDuty,
                new ServiceDelivery_TourLog { Id = Guid.NewGuid(), TourId = started.Id, StateId = (int)TourState.Started, LastUpdated = DateTime.UtcNow.AddMinutes(-5) });

            // The single result carries the started tour's Id rather than the definition's, and
            // shows as in progress because of its Started log.
            var tour = Assert.Single(_data.GetAvailableTours(501, 1001, 77));
            Assert.Equal(("Patrol", started.Id, (int)OrderNumber.InProgress), (tour.Name, tour.Id, tour.StateIdforUI));
            // With the last argument true, only the type 1 definition comes back, as not started
            // and with an Id other than the other duty's tour.
            var auditTour = Assert.Single(_data.GetAvailableTours(501, 1001, 77, true));
            Assert.Equal(("Kitchen audit", (int)OrderNumber.NotStarted), (auditTour.Name, auditTour.StateIdforUI));
            Assert.NotEqual(otherDuty.Id, auditTour.Id);
        }

        [Fact]
        public void Open_incidents_by_type_and_by_tour_are_those_whose_latest_status_is_not_completed()
        {
            var inProgress = new ServiceDelivery_Status { Name = "In progress", StatusConstantId = (int)IncidentBaseState.InProgress, LastUpdated = DateTime.UtcNow };
            var completed = new ServiceDelivery_Status { Name = "Completed", StatusConstantId = (int)IncidentBaseState.Completed, LastUpdated = DateTime.UtcNow };
            // Synced on their own first, because Log below reads each status's Id.
            Sync(inProgress, completed);
            Guid tourId = Guid.NewGuid();
            // Expected open are open, whose only log is in progress, and unlogged, which has no
            // log at all. closed drops out because its newest log, 5 minutes ago, is completed,
            // though an older one is in progress.
            var open = Incident(5, "Broken gate", tourId, 30);
            var unlogged = Incident(5, "Spill", null, 20);
            var closed = Incident(5, "Fire alarm", tourId, 10);
            var otherType = Incident(6, "Lost key", tourId, 40);
            Sync(open, unlogged, closed, otherType, Log(open, inProgress, 30), Log(closed, inProgress, 10), Log(closed, completed, 5), Log(otherType, inProgress, 40));

            // Newest first: Spill at 20 minutes ago comes before Broken gate at 30. Lost key is
            // type 6, so it appears only in the per-tour list, which ignores type and puts 30
            // minutes before 40.
            Assert.Equal(new[] { "Spill", "Broken gate" }, _data.GetIncidents(5).Select(i => i.Title));
            Assert.Equal(new[] { "Broken gate", "Lost key" }, _data.GetTourIncidents(tourId).Select(i => i.Title));
        }

        [Fact]
        public void Failure_and_skipped_reasons_are_the_active_ones_of_their_kind_in_the_apps_language()
        {
            var english = new Engagement_Cultures { Culture = "en-GB" };
            var french = new Engagement_Cultures { Culture = "fr-FR" };
            var locked = Reason("Door locked", 0);
            var closed = Reason("Area closed", 1);
            // Cultures and reasons are synced before the translation row, which reads their Ids;
            // Path blocked is inactive and drops out.
            Sync(english, french, locked, Reason("Path blocked", 0, true), closed);
            Sync(new ServiceDelivery_FailureReasonsTranslate { FailureReasonId = locked.Id, CultureId = french.ID, Reason = "Porte verrouillée" });
            IMultilingual device = CrossMultilingual.Current;
            // CrossMultilingual.Current is static, so the device's value is kept and restored in
            // finally for the rest of the run. The fake returns fr-BE for every member, and no
            // fr-BE culture row exists, so the expected French text shows fr-FR being matched by
            // language.
            CrossMultilingual.Current = SyncTests.Fake<IMultilingual>.Of((name, args) => new CultureInfo("fr-BE"));
            try
            {
                // Failure reasons are type 0 and take the French translation; the skipped reason
                // is type 1, has no translation and keeps its own text.
                Assert.Equal(new[] { "Porte verrouillée" }, _data.GetListOfFailureReasons().Select(r => r.Reason));
                Assert.Equal(new[] { "Area closed" }, _data.GetListOfSkippedReasons().Select(r => r.Reason));
            }
            finally
            {
                CrossMultilingual.Current = device;
            }
        }

        [Fact]
        public void A_versioned_item_is_written_in_the_columns_of_the_sites_back_end()
        {
            // Before the service first touches the file, it is given the
            // ServiceDelivery_IncidentsV184 table and an UPGRADE_HISTORY row of version 18.4.
            using (var db = new SQLiteConnection(SitePath))
            {
                db.CreateTable<ServiceDelivery_IncidentsV184>();
                db.CreateTable<UPGRADE_HISTORY>();
                db.Insert(new UPGRADE_HISTORY { Major = 18, Minor = 4, Timestamp = DateTime.UtcNow });
            }
            var incident = new ServiceDelivery_Incidents { SiteId = 501, IncidentTypeId = 5, Title = "Broken gate", TourId = Guid.NewGuid(), LastUpdated = DateTime.UtcNow };

            // The first call writes the incident. The second, with false, must update that same
            // row, since the query below expects the new title under that Id.
            _data.InsertOrUpdateVersionedItem(incident);
            incident.Title = "Gate mended";
            _data.InsertOrUpdateVersionedItem(incident, false);

            using var site = new SQLiteConnection(SitePath);
            // The Id is passed as the 16 bytes of Guid.ToByteArray, the form the Id column holds
            // in this file.
            Assert.Equal("Gate mended", site.ExecuteScalar<string>("SELECT Title FROM ServiceDelivery_Incidents WHERE Id = ?", incident.Id.ToByteArray()));
        }

        [Fact]
        public void Cached_submissions_wait_for_the_gateway_and_photos_keep_one_per_field()
        {
            // The forms tables are made before two submissions are inserted: ready at its default
            // status, and notified already marked as having notified the gateway.
            _data.CreateFormsTables();
            var ready = new CachedFormSubmission { SubmissionId = Guid.NewGuid(), PublishedId = Guid.NewGuid(), CreatedOn = DateTime.UtcNow };
            var notified = new CachedFormSubmission { SubmissionId = Guid.NewGuid(), PublishedId = Guid.NewGuid(), CreatedOn = DateTime.UtcNow, Status = (int)FormSubmissionStatus.NotifiedGateway };
            _data.Insert(ready, true);
            _data.Insert(notified, true);

            // Passing NotifiedGateway returns the submissions not at that status, so only ready is
            // left to process.
            Assert.Equal(new[] { ready.SubmissionId }, _data.GetCachedFormSubmissionsToProcess((int)FormSubmissionStatus.NotifiedGateway).Select(s => s.SubmissionId));
            // ready is moved to Ready, with the flag true, then to NotifiedGateway. After that the
            // delete removes ready's record but keeps notified, which was inserted at
            // NotifiedGateway without these updates.
            _data.UpdateCachedFormState(ready.SubmissionId, FormSubmissionStatus.Ready, true);
            _data.UpdateCachedFormState(ready.SubmissionId, FormSubmissionStatus.NotifiedGateway);
            Assert.True(_data.DeleteCachedSubmissionRecords());
            Assert.Null(_data.GetCachedFormSchemaSubmission(ready.SubmissionId, ready.PublishedId));
            Assert.NotNull(_data.GetCachedFormSchemaSubmission(notified.SubmissionId, notified.PublishedId));

            // The first two photos share the submission, the published id and both numbers, so the
            // second replaces the first. The third differs in the last number and is kept, leaving
            // bytes 2 and 3.
            _data.InsertCachedFormPhoto(ready.SubmissionId, ready.PublishedId, 1, 4, new byte[] { 1 });
            _data.InsertCachedFormPhoto(ready.SubmissionId, ready.PublishedId, 1, 4, new byte[] { 2 });
            _data.InsertCachedFormPhoto(ready.SubmissionId, ready.PublishedId, 1, 5, new byte[] { 3 });
            Assert.Equal(new byte[] { 2, 3 }, _data.GetCachedFormPhotos().Select(p => p.ImageBytes[0]));
        }

        [Fact]
        public void Application_properties_survive_a_save_and_a_restart()
        {
            DateTime expiry = DateTime.UtcNow;
            // DeviceHost.Start builds the whole app on the folder; starting it again below reads
            // back what this first instance saved.
            var properties = DeviceHost.Start("App", _folder).App.Container.Resolve<IApplicationProperties>();
            properties.SaveProperty("EmployeePortalConfigExpireDt", expiry);
            properties.SaveProperty("FailureCount", 3, false);
            properties.SaveProperty("DateTimeDiffSecs", 12.5);
            properties.SaveProperty("IsThemeChanged", true);
            properties.SaveProperty("SharedMultiUserPin", "1234");
            properties.Delete("SharedMultiUserPin");

            var host = DeviceHost.Start("App", _folder);
            var again = host.App.Container.Resolve<IApplicationProperties>();

            Assert.Equal(expiry, again.GetValueForKey("EmployeePortalConfigExpireDt"));
            // The boxed 3 is compared by type as well as value, so it must come back as an int;
            // 12.5 likewise comes back as a double.
            Assert.Equal(3, again.GetValueForKey("FailureCount"));
            Assert.Equal(12.5, again.GetValueForKeyWithDefault("DateTimeDiffSecs", 0d));
            // IsThemeChanged was saved as true but is expected back as false after the restart,
            // and the deleted PIN key must be gone.
            Assert.Equal(false, again.GetValueForKey("IsThemeChanged"));
            Assert.False(again.ContainsKey("SharedMultiUserPin"));
        }
    }
}
