/*
 * Reads and writes the app's two SQLite databases: the site's incidents, locations, tours, forms
 * and service profiles, plus locally cached form data and checkpoint orders. Every query goes
 * through Db, which keeps one connection per database file in a static map. Db reopens a
 * connection whose file has gone, registers the guid SQL function and creates any table its
 * database lacks before handing the connection out. Inserts pass items through Keyed so that a
 * Guid key exists before the row is written. Versioned inserts also pass through Versioned, which
 * maps the item to an older model type chosen from UPGRADE_HISTORY. Names are joined from the
 * *Translate tables by CultureId, and the forms and incident types on offer come from the profile
 * that CurrentProfile and CurrentProfileDatesId find.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrivaVan.Data;
using BrivaVan.Interfaces;
using BrivaVan.Models;
using BrivaVan.Models.Forms.UI;
using BrivaVan.Models.NonSync;
using BrivaVan.Models.Sync;
using BrivaVan.Settings;
using Plugin.Multilingual;
using Prism;
using Prism.Ioc;
using SQLite;
using SQLitePCL;
using Xamarin.Forms;

[assembly: Dependency(typeof(DataService))]

namespace BrivaVan.Data
{
    /// <summary>
    /// IDataService over sqlite-net. The synced tables live in the site database
    /// (&lt;ZumeroUser&gt;.db3, or App.DefaultDatabasePath while no site is known), the NonSync
    /// tables in the cache database; a table missing from its database is created as its model
    /// declares it. Guid columns hold the 16 bytes of Guid.ToByteArray: queries pass keys as
    /// those bytes and turn them back to text with the SQL function guid(blob) for projections.
    /// Dates are text "yyyy-MM-dd HH:mm:ss.fff" (UTC), so they compare as text.
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// Chooses which published forms GetForms lists: AdhocFormQuery takes the current profile's
        /// ad hoc forms; ByTourLocationId, or TourOrIncident given a tour definition id, takes tour
        /// definition forms; Incident, or TourOrIncident without one, takes incident type forms.
        /// </summary>
        public enum FormTypeQuery { AdhocFormQuery, Incident, TourOrIncident, ByTourLocationId }

        /// <summary>
        /// Static and keyed by file path, so every DataService instance, whether made by
        /// DependencyService or by the container, shares the same open connections. All reads and
        /// writes of the map happen under a lock on the map itself.
        /// </summary>
        private static readonly Dictionary<string, SQLiteConnection> _connections = new Dictionary<string, SQLiteConnection>();
        private static readonly Type[] _cacheTables = { typeof(CachedFormSchema), typeof(CachedFormSubmission), typeof(CachedFormPhoto), typeof(CachedTourLocation) };
        /// <summary>
        /// Every [Table] type in BaseModel's namespace except the versioned copies, whose names end
        /// in V and digits (for example ServiceDelivery_IncidentsV184). Only the current shape of
        /// each table is created; the versions serve only as mapping targets in Versioned.
        /// </summary>
        private static readonly Type[] _siteTables = typeof(BaseModel).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(BaseModel).Namespace && t.IsDefined(typeof(TableAttribute), false) && !Regex.IsMatch(t.Name, @"V\d+$"))
            .ToArray();

        /// <summary>
        /// Both fields are null after the parameterless constructor and are filled lazily by Config
        /// and AutoMapping; the two-argument constructor sets them up front.
        /// </summary>
        private IConfigurationManager _configurationManager;
        private IAutoMapper _autoMapper;

        /// <summary>
        /// For DependencyService: the configuration and the mapper come from the app's container
        /// when first needed.
        /// </summary>
        public DataService()
        {
        }

        public DataService(IConfigurationManager configurationManager, IAutoMapper autoMapper)
        {
            _configurationManager = configurationManager;
            _autoMapper = autoMapper;
        }

        /// <summary>
        /// Resolves the service from the running Prism application's container on first use and
        /// caches it in the field. This needs Application.Current to be a PrismApplicationBase by
        /// then; otherwise the cast throws.
        /// </summary>
        private IConfigurationManager Config => _configurationManager ?? (_configurationManager = ((PrismApplicationBase)Application.Current).Container.Resolve<IConfigurationManager>());

        private IAutoMapper AutoMapping => _autoMapper ?? (_autoMapper = ((PrismApplicationBase)Application.Current).Container.Resolve<IAutoMapper>());

        /// <summary>
        /// Invariant culture and zero-padded fields in year-to-millisecond order, so stored dates
        /// and this value compare correctly as plain text in SQL conditions such as EffectiveDate
        /// &lt;= ?.
        /// </summary>
        private static string Now => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// The site of the current duty, parsed on every read. It throws when there is no punch
        /// response or when SiteCardId is not an integer.
        /// </summary>
        private int CurrentSiteId => int.Parse(Config.PunchResponseData.SiteCardId);

        /// <summary>
        /// Null stays null so optional ids can be tested with "? IS NULL" in queries; any other
        /// Guid becomes the 16-byte layout the Guid columns store.
        /// </summary>
        private static byte[] Bytes(Guid? id) => id?.ToByteArray();

        /// <summary>
        /// The connection of the site database, or of the cache database; reopened when its file
        /// was deleted (a reset of the site data).
        /// </summary>
        private SQLiteConnection Db(bool cache = false)
        {
            // The cache flag picks the cache file. Otherwise, while no site user name is known,
            // the default database path is used; after that, the current site's file.
            string path = cache ? Config.GetCurrentAppPath(true)
                : string.IsNullOrEmpty(Config.ZumeroUsername) ? App.DefaultDatabasePath : Config.GetCurrentAppPath();
            lock (_connections)
            {
                // A cached connection is reused only while its file still exists. Once the file
                // has been deleted, the stale connection is disposed and a new one creates the
                // file again with empty tables.
                if (_connections.TryGetValue(path, out SQLiteConnection db) && File.Exists(path))
                {
                    return db;
                }

                // db here is the stale connection from TryGetValue, or null when this path was
                // never opened.
                db?.Dispose();
                // The false argument stores DateTime values as text rather than ticks, which keeps
                // the text date comparisons against Now valid.
                db = new SQLiteConnection(new SQLiteConnectionString(path, false));
                // SQL functions belong to a connection, so guid(x) is registered on each new one.
                // NULL gives NULL and a blob gives the Guid's text form. For example, a Guid
                // 00112233-4455-... written as ToByteArray bytes 33 22 11 00 55 44 ... reads back
                // as 00112233-4455-..., which fills the string Id properties of projections.
                raw.sqlite3_create_function(db.Handle, "guid", 1, null, (context, user, args) =>
                {
                    if (raw.sqlite3_value_type(args[0]) == raw.SQLITE_NULL)
                        raw.sqlite3_result_null(context);
                    else
                        raw.sqlite3_result_text(context, new Guid(raw.sqlite3_value_blob(args[0]).ToArray()).ToString());
                });
                // A table that already exists is left exactly as it is, whatever its columns; only
                // absent tables are created.
                foreach (Type table in cache ? _cacheTables : _siteTables)
                {
                    TableMapping mapping = db.GetMapping(table);
                    if (db.GetTableInfo(mapping.TableName).Count > 0)
                        continue;
                    // With zero or one key column, CreateTable builds the table. With two or more,
                    // the statement is built by hand: each column gets the type from Orm.SqlType
                    // and NOT NULL when it is not nullable, and a composite key on columns A and B
                    // ends in PRIMARY KEY ("A", "B").
                    List<TableMapping.Column> keys = mapping.Columns.Where(column => column.IsPK).ToList();
                    // sqlite-net declares one key column only, so a key of two columns is written here.
                    if (keys.Count < 2)
                        db.CreateTable(table);
                    else
                        db.Execute($"CREATE TABLE \"{mapping.TableName}\" ({string.Join(", ", mapping.Columns.Select(column => $"\"{column.Name}\" {Orm.SqlType(column, false, false)}{(column.IsNullable ? "" : " NOT NULL")}"))}, " +
                            $"PRIMARY KEY ({string.Join(", ", keys.Select(column => $"\"{column.Name}\""))}))");
                }

                // The connection is stored only after its tables exist and under the lock, so no
                // caller gets a connection whose tables are still missing.
                _connections[path] = db;
                return db;
            }
        }

        /// <summary>
        /// A Guid key is made on the first read of its property, so it is read once before the
        /// row is written.
        /// </summary>
        private static object Keyed(SQLiteConnection db, object item)
        {
            // Only byte[] keys, which are the Guid columns, are touched. An int key, a key already
            // set, or a type with no key mapping is left alone.
            TableMapping.Column pk = db.GetMapping(item.GetType()).PK;
            if (pk != null && pk.ColumnType == typeof(byte[]) && pk.GetValue(item) == null)
                item.GetType().GetProperty(pk.Name)?.GetValue(item);
            return item;
        }

        /// <summary>
        /// A model has versions for older back ends (ServiceDelivery_IncidentsV184 holds the
        /// columns of back end 18.4 and before). The item is mapped to the oldest version not
        /// older than the site's back end, or kept when none is.
        /// </summary>
        private object Versioned(object item)
        {
            // The back end version as Major * 10 + Minor, so 18.4 gives 184, the same number as
            // the digits of a V-suffixed type name. Before any sync this is null; then backend <=
            // n is false for every version and the item is kept as it is.
            int? backend = Db().ExecuteScalar<int?>("SELECT Major * 10 + Minor FROM UPGRADE_HISTORY ORDER BY Major DESC, Minor DESC, Revision DESC LIMIT 1");
            Type type = item.GetType();
            // Scans the assembly on each call for types in the same namespace named after the type
            // plus V and digits; sorting ascending picks the oldest one still at or above the back
            // end. With versions V184 and V192: back end 186 gives V192, 172 gives V184, and 195
            // matches none, so the item is kept.
            Type version = type.Assembly.GetTypes()
                .Select(t => (type: t, match: Regex.Match(t.Name, "^" + type.Name + @"V(\d+)$")))
                .Where(t => t.type.Namespace == type.Namespace && t.match.Success && backend <= int.Parse(t.match.Groups[1].Value))
                .OrderBy(t => int.Parse(t.match.Groups[1].Value))
                .Select(t => t.type)
                .FirstOrDefault();
            // The key is generated on the original item before mapping, so the mapper reads an
            // item whose key is already set.
            object keyed = Keyed(Db(), item);
            return version == null ? keyed : AutoMapping.Mapper.Map(keyed, type, version);
        }

        /// <summary>
        /// The culture of the *Translate tables for the app's language: the same culture name, else
        /// one of the same language.
        /// </summary>
        private int? CultureId()
        {
            var culture = CrossMultilingual.Current.CurrentCultureInfo;
            // "Culture = ? DESC" sorts an exact match first, then any culture that starts with the
            // two-letter language code. For example, app culture fr-CA takes fr-CA if present,
            // else a culture such as fr-FR. With no match the result is null; the LEFT JOINs on
            // CultureId = NULL then find no translation, so translated columns stay null and
            // COALESCE falls back to base names.
            return Db().ExecuteScalar<int?>("SELECT ID FROM Engagement_Cultures WHERE Culture = ? OR Culture LIKE ? ORDER BY Culture = ? DESC LIMIT 1",
                culture.Name, culture.TwoLetterISOLanguageName + "%", culture.Name);
        }

        /// <summary>
        /// The active service profile the site has from its latest effective date.
        /// </summary>
        private ServiceDelivery_ServiceProfiles CurrentProfile(int siteId)
        {
            // The subquery takes the profile assigned to the site with the latest effective date
            // not after now. If that profile is inactive, the result is null rather than an older
            // profile.
            return Db().Query<ServiceDelivery_ServiceProfiles>("SELECT * FROM ServiceDelivery_ServiceProfiles WHERE Inactive = 0 AND Id = " +
                "(SELECT ProfileId FROM ServiceDelivery_SiteCards_ServiceProfiles WHERE SiteId = ? AND EffectiveDate <= ? ORDER BY EffectiveDate DESC LIMIT 1)",
                siteId, Now).FirstOrDefault();
        }

        /// <summary>
        /// Id of the profile's content (forms, incident types) in force now.
        /// </summary>
        private int? CurrentProfileDatesId(int siteId)
        {
            // With no current profile the parameter is null, ServiceProfilesId = NULL matches
            // nothing, and the queries filtered on this id return no rows.
            return Db().ExecuteScalar<int?>("SELECT Id FROM ServiceDelivery_ServiceProfiles_EffectiveDates WHERE ServiceProfilesId = ? AND EffectiveDate <= ? ORDER BY EffectiveDate DESC LIMIT 1",
                CurrentProfile(siteId)?.Id, Now);
        }

        /// <summary>
        /// Always reads the site database; cached tables are reached only through their own
        /// methods.
        /// </summary>
        public IList<T> LoadAll<T>() where T : new()
        {
            return Db().Table<T>().ToList();
        }

        public void Update(object item, bool UseCacheDatabase = false)
        {
            Db(UseCacheDatabase).Update(item);
        }

        public void Insert(object item, bool UseCacheDatabase = false)
        {
            SQLiteConnection db = Db(UseCacheDatabase);
            // The key is generated before the insert, so the row never gets a null Guid key.
            db.Insert(Keyed(db, item));
        }

        public void InsertList(IList<object> list, bool UseCacheDatabase = false)
        {
            SQLiteConnection db = Db(UseCacheDatabase);
            // Keyed runs lazily as each item is enumerated, and sqlite-net's InsertAll writes the
            // whole list in one transaction by default.
            db.InsertAll(list.Select(item => Keyed(db, item)));
        }

        public void InsertOrReplace(object item, bool UseCacheDatabase = false)
        {
            SQLiteConnection db = Db(UseCacheDatabase);
            // A row with the same key is replaced whole rather than merged.
            db.InsertOrReplace(Keyed(db, item));
        }

        public void InsertOrUpdate(object item, bool isInsert, bool useCachedDatabase = false)
        {
            if (isInsert)
                Insert(item, useCachedDatabase);
            else
                Update(item, useCachedDatabase);
        }

        /// <summary>
        /// Both branches write the version chosen for the site's back end; update matches the row
        /// by the mapped item's key.
        /// </summary>
        public void InsertOrUpdateVersionedItem(object item, bool isInsert = true)
        {
            if (isInsert)
                Db().Insert(Versioned(item));
            else
                Db().Update(Versioned(item));
        }

        public void InsertListOfVersionedItem(IList<object> list)
        {
            // ToList maps every item before InsertAll starts. Each mapping queries UPGRADE_HISTORY
            // and scans the assembly again.
            Db().InsertAll(list.Select(Versioned).ToList());
        }

        public bool TableExists(string tableName, bool UseCacheDatabase = false)
        {
            // GetTableInfo lists the table's columns and is empty when no table of that name
            // exists.
            return Db(UseCacheDatabase).GetTableInfo(tableName).Count > 0;
        }

        /// <summary>
        /// True until a sync has brought the back end's version history.
        /// </summary>
        public bool HasNeverBeenSynced()
        {
            // Opening the site database through Db creates absent model tables first, so on a
            // fresh file this count runs on whatever tables are there.
            return Db().ExecuteScalar<int>("SELECT COUNT(*) FROM UPGRADE_HISTORY") == 0;
        }

        public string DescribeSync(int syncid)
        {
            // "is var" captures GetBackendVersion's result once; an empty version prints
            // "unknown", giving lines such as "Sync 12: back end 18.4.0, 3 incidents, 5 tours".
            return $"Sync {syncid}: back end {(GetBackendVersion() is var version && version.Length > 0 ? version : "unknown")}, {Db().ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Incidents")} incidents, {Db().ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_Tour")} tours";
        }

        /// <summary>
        /// The highest version in UPGRADE_HISTORY, e.g. "18.4.0"; empty before a sync (App sends the
        /// version on as a message, which takes no null).
        /// </summary>
        public string GetBackendVersion()
        {
            // Sorted by the three numeric parts rather than by text, so 18.10 ranks above 18.9.
            UPGRADE_HISTORY version = Db().Query<UPGRADE_HISTORY>("SELECT * FROM UPGRADE_HISTORY ORDER BY Major DESC, Minor DESC, Revision DESC LIMIT 1").FirstOrDefault();
            return version == null ? string.Empty : $"{version.Major}.{version.Minor}.{version.Revision}";
        }

        #region Incidents

        /// <summary>
        /// Incidents whose latest status is not a Completed or Cancelled one are open.
        /// </summary>
        private const string OpenIncident = "COALESCE((SELECT s.StatusConstantId FROM ServiceDelivery_IncidentLogs l JOIN ServiceDelivery_Status s ON s.Id = l.StatusId " +
            "WHERE l.IncidentId = i.Id ORDER BY l.LastUpdated DESC LIMIT 1), 0) < ?";

        /// <summary>
        /// The caller's where clause is spliced in and must use the alias i, as OpenIncident does.
        /// Its arguments follow the clause's ? in order, and OpenIncident needs
        /// IncidentBaseState.Completed as its argument. Status is the StatusId of the newest log,
        /// or 0 when there is none.
        /// </summary>
        private List<Incident> Incidents(string where, params object[] args)
        {
            return Db().Query<Incident>("SELECT guid(i.Id) AS Id, i.IncidentTypeId, i.EmployeeId, i.Title, guid(i.LocationId) AS LocationId, i.LastUpdated, " +
                "COALESCE((SELECT l.StatusId FROM ServiceDelivery_IncidentLogs l WHERE l.IncidentId = i.Id ORDER BY l.LastUpdated DESC LIMIT 1), 0) AS Status " +
                "FROM ServiceDelivery_Incidents i WHERE " + where + " ORDER BY i.LastUpdated DESC", args);
        }

        /// <summary>
        /// The incident types of the site's service profile, with their open incidents counted;
        /// favourites (a display order in the profile) only when isFavoriteOnly.
        /// </summary>
        public IList<DutyPageGridItem> GetActiveIncidentTypes(int siteId, bool isFavoriteOnly)
        {
            // Arguments must follow the ? in the text: siteId and Completed for the open count,
            // then the culture, the profile dates id and isFavoriteOnly, which binds as 0 or 1.
            // Types without a display order get -1 and are dropped when isFavoriteOnly is set.
            // "DisplayOrder IS NULL" sorts favourites first in their order, then the rest by
            // translated name.
            return Db().Query<DutyPageGridItem>("SELECT t.*, tt.Name AS TranslatedTitle, COALESCE(e.DisplayOrder, -1) AS DisplayOrder, " +
                "(SELECT COUNT(*) FROM ServiceDelivery_Incidents i WHERE i.IncidentTypeId = t.Id AND i.SiteId = ? AND " + OpenIncident + ") AS ExistingIncidentsCount " +
                "FROM ServiceDelivery_ServiceProfiles_EffectiveDates_Incidents e JOIN ServiceDelivery_IncidentTypes t ON t.Id = e.IncidentTypeId " +
                "LEFT JOIN ServiceDelivery_IncidentTypesTranslate tt ON tt.IncidentTypeId = t.Id AND tt.CultureId = ? " +
                "WHERE e.ServiceProfilesEffectiveDatesId = ? AND t.Inactive = 0 AND (? = 0 OR e.DisplayOrder IS NOT NULL) " +
                "ORDER BY e.DisplayOrder IS NULL, e.DisplayOrder, COALESCE(tt.Name, t.Name)",
                siteId, (int)IncidentBaseState.Completed, CultureId(), CurrentProfileDatesId(siteId), isFavoriteOnly);
        }

        public IList<Incident> GetIncidents(int incidentTypeId)
        {
            // Newest first by LastUpdated, so GetIncident takes the most recently updated open
            // incident.
            return Incidents("i.IncidentTypeId = ? AND " + OpenIncident, incidentTypeId, (int)IncidentBaseState.Completed);
        }

        /// <summary>
        /// The latest open incident of the type.
        /// </summary>
        public Incident GetIncident(int incidentTypeId)
        {
            return GetIncidents(incidentTypeId).FirstOrDefault();
        }

        public Incident GetIncidentThroughIncidentId(Guid incidentId)
        {
            // Matches the incident whatever its status, open or closed.
            return Incidents("i.Id = ?", Bytes(incidentId)).FirstOrDefault();
        }

        public List<Incident> GetTourIncidents(Guid tourId)
        {
            // Only the tour's incidents that are still open.
            return Incidents("i.TourId = ? AND " + OpenIncident, Bytes(tourId), (int)IncidentBaseState.Completed);
        }

        public List<ServiceDelivery_Incidents> GetValidIncidentIdFromActiveIncidentType(List<Guid> incidentGuids)
        {
            // An empty list returns early without a query; otherwise one placeholder per id, each
            // bound as its 16 key bytes.
            if (incidentGuids.Count == 0)
                return new List<ServiceDelivery_Incidents>();
            // Keeps only incidents whose type is still active.
            return Db().Query<ServiceDelivery_Incidents>("SELECT i.* FROM ServiceDelivery_Incidents i JOIN ServiceDelivery_IncidentTypes t ON t.Id = i.IncidentTypeId " +
                "WHERE t.Inactive = 0 AND i.Id IN (" + string.Join(", ", incidentGuids.Select(id => "?")) + ")",
                incidentGuids.Select(id => (object)id.ToByteArray()).ToArray());
        }

        public TranslatedIncidentTypes GetIncidentType(int incidentId)
        {
            // The argument is matched against ServiceDelivery_IncidentTypes.Id. The result is null
            // when no type has that id.
            return Db().Query<TranslatedIncidentTypes>("SELECT t.*, tt.Name AS TranslatedTitle FROM ServiceDelivery_IncidentTypes t " +
                "LEFT JOIN ServiceDelivery_IncidentTypesTranslate tt ON tt.IncidentTypeId = t.Id AND tt.CultureId = ? WHERE t.Id = ?",
                CultureId(), incidentId).FirstOrDefault();
        }

        public List<ServiceDelivery_IncidentTypes_Forms> GetIncTypeFormsPublishedIds()
        {
            return Db().Query<ServiceDelivery_IncidentTypes_Forms>("SELECT f.* FROM ServiceDelivery_IncidentTypes_Forms f " +
                "JOIN ServiceDelivery_IncidentTypes t ON t.Id = f.IncidentTypeId WHERE t.Inactive = 0");
        }

        /// <summary>
        /// The active statuses of the incident type's status group; a new incident cannot start
        /// Completed or Cancelled.
        /// </summary>
        public IList<TranslatedStatus> GetStatuses(int incidentTypeId, bool isNew)
        {
            // isNew binds as 0 or 1; with 1 only statuses whose constant is below Completed
            // remain. The list is ordered by constant, then by Id.
            return Db().Query<TranslatedStatus>("SELECT s.*, st.Name AS TranslatedName FROM ServiceDelivery_Status s " +
                "JOIN ServiceDelivery_Status_StatusGroups g ON g.StatusId = s.Id JOIN ServiceDelivery_IncidentTypes t ON t.StatusGroupId = g.StatusGroupId " +
                "LEFT JOIN ServiceDelivery_StatusTranslate st ON st.StatusId = s.Id AND st.CultureId = ? " +
                "WHERE t.Id = ? AND s.Inactive = 0 AND (? = 0 OR s.StatusConstantId < ?) ORDER BY s.StatusConstantId, s.Id",
                CultureId(), incidentTypeId, isNew, (int)IncidentBaseState.Completed);
        }

        /// <summary>
        /// The status of the incident's latest log.
        /// </summary>
        public ServiceDelivery_Status GetStatus(Guid incidentId)
        {
            // Null when the incident has no log, or when its newest log points to a missing
            // status.
            return Db().Query<ServiceDelivery_Status>("SELECT * FROM ServiceDelivery_Status WHERE Id = " +
                "(SELECT StatusId FROM ServiceDelivery_IncidentLogs WHERE IncidentId = ? ORDER BY LastUpdated DESC LIMIT 1)",
                Bytes(incidentId)).FirstOrDefault();
        }

        public IList<IncidentLog> GetIncidentLogs(Guid incidentId)
        {
            // The ids are cast to text to fill string properties. IsForm is 0 here and 1 in
            // GetFormlogsFromIncident, which tells the two kinds of IncidentLog apart.
            return Db().Query<IncidentLog>("SELECT CAST(l.UserId AS TEXT) AS UserId, CAST(l.EmployeeId AS TEXT) AS EmployeeId, s.Name AS Status, l.StatusId, " +
                "0 AS IsForm, st.Name AS TranslatedStatus, l.Comments, l.LastUpdated FROM ServiceDelivery_IncidentLogs l " +
                "LEFT JOIN ServiceDelivery_Status s ON s.Id = l.StatusId LEFT JOIN ServiceDelivery_StatusTranslate st ON st.StatusId = l.StatusId AND st.CultureId = ? " +
                "WHERE l.IncidentId = ? ORDER BY l.LastUpdated DESC",
                CultureId(), Bytes(incidentId));
        }

        /// <summary>
        /// The logs of the incident's forms: StatusId is a FormState, Comments the form title.
        /// </summary>
        public IList<IncidentLog> GetFormlogsFromIncident(Guid incidentId)
        {
            // LogDateTime is projected as LastUpdated, so both kinds of log sort on the same
            // property.
            return Db().Query<IncidentLog>("SELECT CAST(l.UserId AS TEXT) AS UserId, CAST(l.EmployeeId AS TEXT) AS EmployeeId, l.StatusId, 1 AS IsForm, " +
                "s.FormTitle AS Comments, l.LogDateTime AS LastUpdated FROM ServiceDelivery_FormSubmissionsLog l " +
                "JOIN ServiceDelivery_FormSubmissions s ON s.SubmissionId = l.SubmissionId WHERE s.IncidentId = ? ORDER BY l.LogDateTime DESC",
                Bytes(incidentId));
        }

        #endregion

        #region Locations

        public IList<SiteLocation> GetSiteLocations(string parentId, string siteId, string name = "")
        {
            // A null or empty parentId gives null, "? IS NULL" passes every row, and all of the
            // site's locations are returned. A non-empty parentId must parse as a Guid or the
            // constructor throws. An empty name gives LIKE '%%', which matches every non-null
            // Name.
            byte[] parent = string.IsNullOrEmpty(parentId) ? null : new Guid(parentId).ToByteArray();
            return Db().Query<SiteLocation>("SELECT * FROM ServiceDelivery_Location WHERE SiteId = ? AND (? IS NULL OR ParentId = ?) AND Name LIKE ? ORDER BY Name",
                siteId, parent, parent, "%" + name + "%");
        }

        public IList<SiteLocation> GetActiveSiteLocationsBySiteIdAndName(string siteId, string name = "")
        {
            // Active locations only, with no parent filter.
            return Db().Query<SiteLocation>("SELECT * FROM ServiceDelivery_Location WHERE SiteId = ? AND Inactive = 0 AND Name LIKE ? ORDER BY Name",
                siteId, "%" + name + "%");
        }

        public ServiceDelivery_Location GetSiteLocation(string locationId)
        {
            // locationId must parse as a Guid; the result is null when no row matches.
            return Db().Query<ServiceDelivery_Location>("SELECT * FROM ServiceDelivery_Location WHERE Id = ?", new Guid(locationId).ToByteArray()).FirstOrDefault();
        }

        public IList<LocationTagType> GetLocationTagTypes()
        {
            return Db().Query<LocationTagType>("SELECT * FROM ServiceDelivery_Location_TagType ORDER BY Id");
        }

        public LocationTagType GetTagType(int tagId)
        {
            return Db().Query<LocationTagType>("SELECT * FROM ServiceDelivery_Location_TagType WHERE Id = ?", tagId).FirstOrDefault();
        }

        public IList<LocationType> GetLocationTypes()
        {
            return Db().Query<LocationType>("SELECT * FROM ServiceDelivery_LocationTypes WHERE Inactive = 0 ORDER BY Type");
        }

        public LocationType GetLocationType(int typeId)
        {
            return Db().Query<LocationType>("SELECT * FROM ServiceDelivery_LocationTypes WHERE Id = ?", typeId).FirstOrDefault();
        }

        public ZumeroSites GetZumeroSite(string sin)
        {
            // sin is matched against either column, and the first matching row is taken.
            return Db().Query<ZumeroSites>("SELECT * FROM ZumeroSites WHERE LocationIdentificationNumber = ? OR SiteId = ?", sin, sin).FirstOrDefault();
        }

        #endregion

        #region Tours

        /// <summary>
        /// Tours as lists show them, from d (ServiceDelivery_TourDefinition) and t
        /// (ServiceDelivery_Tour, null before the tour is started: it then gets a new id).
        /// </summary>
        private List<Tour> Tours(string from, params object[] args)
        {
            // A definition with no tour row gets a random 32-hex-digit Id without dashes, new on
            // every query. Started tours get the dashed form from guid(). ScheduleType comes from
            // the latest schedule header, and StateId from the newest tour log, or 0 when there is
            // none.
            List<Tour> tours = Db().Query<Tour>("SELECT COALESCE(guid(t.Id), lower(hex(randomblob(16)))) AS Id, guid(d.Id) AS TourDefinitionId, CAST(d.SiteId AS TEXT) AS SiteId, " +
                "d.Name, d.Description, d.Notes, d.FlexibleTour, d.RandomiseTour, d.IsTouchAndGoTour, d.ExpectedDuration, guid(d.CurrentPublishedId) AS CurrentPublishedId, " +
                "d.Scheduling, d.PreTime, d.DueTime, d.PostTime, t.StartDate, t.EndDate, " +
                "(SELECT h.ScheduleType FROM ServiceDelivery_TourScheduleHeader h WHERE h.TourDefinitionId = d.Id ORDER BY h.StartDate DESC LIMIT 1) AS ScheduleType, " +
                "COALESCE((SELECT l.StateId FROM ServiceDelivery_TourLog l WHERE l.TourId = t.Id ORDER BY l.LastUpdated DESC LIMIT 1), 0) AS StateId " + from, args);
            foreach (Tour tour in tours)
            {
                // Started or Resumed shows as InProgress and Paused as Paused; every other state,
                // 0 included, shows as NotStarted. IsInProgress is 1 for running or paused tours.
                bool running = tour.StateId == (int)TourState.Started || tour.StateId == (int)TourState.Resumed;
                tour.StateIdforUI = (int)(running ? OrderNumber.InProgress : tour.StateId == (int)TourState.Paused ? OrderNumber.Paused : OrderNumber.NotStarted);
                tour.IsInProgress = running || tour.StateId == (int)TourState.Paused ? 1 : 0;
            }

            return tours;
        }

        /// <summary>
        /// The active tours (or audits) of the site, each with its unfinished tour of this duty and
        /// employee if started; a scheduled tour not started is left out once its PostTime passed.
        /// </summary>
        public IList<Tour> GetAvailableTours(int siteId, int employeeId, int dutyId, bool isAudit = false)
        {
            // Arguments follow the ? in order: dutyId and employeeId for the unfinished tour, then
            // siteId, the tour type (1 audit, 0 tour) and now. The LEFT JOIN keeps definitions
            // with no unfinished tour. A definition stays when it is started, unscheduled, has no
            // PostTime, or its PostTime, compared as text, has not passed.
            return Tours("FROM ServiceDelivery_TourDefinition d LEFT JOIN ServiceDelivery_Tour t ON t.Id = (SELECT x.Id FROM ServiceDelivery_Tour x " +
                "WHERE x.TourDefinitionId = d.Id AND x.DutyId = ? AND x.EmployeeId = ? AND x.EndDate IS NULL ORDER BY x.StartDate DESC LIMIT 1) " +
                "WHERE d.SiteId = ? AND d.Inactive = 0 AND d.TourType = ? AND (t.Id IS NOT NULL OR d.Scheduling = 0 OR d.PostTime IS NULL OR d.PostTime >= ?) ORDER BY d.Name",
                dutyId, employeeId, siteId, isAudit ? 1 : 0, Now);
        }

        public Tour GetTourItem(Guid tourId)
        {
            // The inner join means only existing tours are found; the result is null for an
            // unknown id.
            return Tours("FROM ServiceDelivery_Tour t JOIN ServiceDelivery_TourDefinition d ON d.Id = t.TourDefinitionId WHERE t.Id = ?", Bytes(tourId)).FirstOrDefault();
        }

        public ServiceDelivery_Tour GetTour(Guid tourId)
        {
            return Db().Query<ServiceDelivery_Tour>("SELECT * FROM ServiceDelivery_Tour WHERE Id = ?", Bytes(tourId)).FirstOrDefault();
        }

        public bool HasTourStatusHistory(Guid tourId)
        {
            return Db().ExecuteScalar<int>("SELECT COUNT(*) FROM ServiceDelivery_TourLog WHERE TourId = ?", Bytes(tourId)) > 0;
        }

        public IList<ServiceDelivery_TourLog> GeTourLogs(Guid tourId)
        {
            // Oldest first; CalculateTourDuration sorts again by time, so the order does not
            // affect the sum.
            return Db().Query<ServiceDelivery_TourLog>("SELECT * FROM ServiceDelivery_TourLog WHERE TourId = ? ORDER BY LastUpdated", Bytes(tourId));
        }

        /// <summary>
        /// The tour's history, newest first: its checkpoint logs and its state changes (Status).
        /// </summary>
        public IList<TourLog> GetTourLogs(Guid tourId)
        {
            // Two row kinds share the columns: checkpoint rows carry a null Status, and state rows
            // carry nulls elsewhere. "ORDER BY 3" sorts the union by its third column,
            // LastUpdated, newest first. A failure reason is translated when the culture has a
            // translation. Arguments: the culture, then the tour key bytes twice.
            return Db().Query<TourLog>("SELECT ll.Comments, ll.Visited, ll.LastUpdated, loc.Name AS LocationName, COALESCE(ft.Reason, f.Reason) AS FailureReason, NULL AS Status " +
                "FROM ServiceDelivery_TourLocationLog ll LEFT JOIN ServiceDelivery_TourDefinitionLocation dl ON dl.Id = ll.TourDefinitionLocationId " +
                "LEFT JOIN ServiceDelivery_Location loc ON loc.Id = dl.LocationId LEFT JOIN ServiceDelivery_FailureReasons f ON f.Id = ll.FailureReasonId " +
                "LEFT JOIN ServiceDelivery_FailureReasonsTranslate ft ON ft.FailureReasonId = f.Id AND ft.CultureId = ? WHERE ll.TourId = ? " +
                "UNION ALL SELECT NULL, NULL, l.LastUpdated, NULL, NULL, s.State FROM ServiceDelivery_TourLog l " +
                "LEFT JOIN ServiceDelivery_TourLog_State s ON s.Id = l.StateId WHERE l.TourId = ? ORDER BY 3 DESC",
                CultureId(), Bytes(tourId), Bytes(tourId));
        }

        /// <summary>
        /// Minutes between each start or resume and the pause or end that follows it.
        /// </summary>
        public int? CalculateTourDuration(IEnumerable<ServiceDelivery_TourLog> tourLogs)
        {
            return Duration(tourLogs.Select(log => (log.StateId, log.LastUpdated)));
        }

        /// <summary>
        /// A Started or Resumed entry opens a span unless one is already open, in which case the
        /// earlier start is kept. Any other entry except NotStarted closes an open span. A span
        /// still open at the end is not counted, and no closed span gives null.
        /// </summary>
        private static int? Duration(IEnumerable<(int state, DateTime time)> logs)
        {
            TimeSpan? total = null;
            DateTime? since = null;
            foreach (var (state, time) in logs.OrderBy(log => log.time))
            {
                if (state == (int)TourState.Started || state == (int)TourState.Resumed)
                {
                    since = since ?? time;
                }
                else if (since != null && state != (int)TourState.NotStarted)
                {
                    // For example, Started 09:00, Paused 09:20, Resumed 09:30 and a later
                    // non-start state at 10:00 give 20 + 30 = 50 minutes; the int cast truncates,
                    // so 50.9 minutes becomes 50.
                    total = (total ?? TimeSpan.Zero) + (time - since.Value);
                    since = null;
                }
            }

            return total == null ? (int?)null : (int)total.Value.TotalMinutes;
        }

        public bool UpdateDurationForTour(Guid tourId)
        {
            int? duration = CalculateTourDuration(GeTourLogs(tourId));
            // Without a closed span nothing is written and the result is false; true means a tour
            // row was updated.
            return duration != null && Db().Execute("UPDATE ServiceDelivery_Tour SET Duration = ? WHERE Id = ?", duration, Bytes(tourId)) > 0;
        }

        /// <summary>
        /// The checkpoints of the tour definition in order, with the latest log of each in this tour.
        /// </summary>
        public IList<TourLocation> GetSiteLocations(string tourId, string siteId, Guid tourDefId)
        {
            // The recursive CTE builds each location's path from the root, such as "Building >
            // Floor 1". LocationPath is the parent's path, so a top-level location gets null.
            // Arguments: tourId as text, echoed as TourId; its bytes, which select each
            // checkpoint's newest log (tourId must parse as a Guid); the definition key; and
            // siteId.
            return Db().Query<TourLocation>("WITH RECURSIVE p(Id, Path) AS (SELECT Id, Name FROM ServiceDelivery_Location WHERE ParentId IS NULL " +
                "UNION ALL SELECT c.Id, p.Path || ' > ' || c.Name FROM ServiceDelivery_Location c JOIN p ON c.ParentId = p.Id) " +
                "SELECT ? AS TourId, guid(dl.TourDefinitionId) AS TourDefinitionId, guid(dl.Id) AS TourDefinitionLocationId, guid(l.Id) AS LocationId, l.Name, " +
                "p.Path AS LocationPath, l.Notes, dl.Notes AS TourDefinitionLocationNotes, dl.ForceNotes, dl.DisableFormQuestions, l.TypeId, l.TagTypeId, l.TagCode, " +
                "dl.\"Order\", d.FlexibleTour AS IsFlexibleTour, ll.Visited, ll.FailureReasonId, ll.Comments " +
                "FROM ServiceDelivery_TourDefinitionLocation dl JOIN ServiceDelivery_Location l ON l.Id = dl.LocationId " +
                "JOIN ServiceDelivery_TourDefinition d ON d.Id = dl.TourDefinitionId LEFT JOIN p ON p.Id = l.ParentId " +
                "LEFT JOIN ServiceDelivery_TourLocationLog ll ON ll.Id = (SELECT x.Id FROM ServiceDelivery_TourLocationLog x " +
                "WHERE x.TourId = ? AND x.TourDefinitionLocationId = dl.Id ORDER BY x.LastUpdated DESC LIMIT 1) " +
                "WHERE dl.TourDefinitionId = ? AND l.SiteId = ? AND dl.Inactive = 0 AND l.Inactive = 0 ORDER BY dl.\"Order\"",
                tourId, new Guid(tourId).ToByteArray(), Bytes(tourDefId), siteId);
        }

        public IList<TourLocationFailureReasons> GetListOfFailureReasons()
        {
            return Reasons(false);
        }

        /// <summary>
        /// The reasons for skipping an audit checkpoint.
        /// </summary>
        public IList<TourLocationFailureReasons> GetListOfSkippedReasons()
        {
            return Reasons(true);
        }

        /// <summary>
        /// Active reasons of the tour type (0 tour, 1 audit), Reason in the app's language.
        /// </summary>
        private IList<TourLocationFailureReasons> Reasons(bool isAudit)
        {
            // Default reasons first, then by the translated reason text (column 2); "Default" is
            // quoted because it is an SQL keyword.
            return Db().Query<TourLocationFailureReasons>("SELECT f.Id, COALESCE(t.Reason, f.Reason) AS Reason, f.Inactive, f.LastUpdated, f.Comments, f.\"Default\", f.TourType " +
                "FROM ServiceDelivery_FailureReasons f LEFT JOIN ServiceDelivery_FailureReasonsTranslate t ON t.FailureReasonId = f.Id AND t.CultureId = ? " +
                "WHERE f.Inactive = 0 AND f.TourType = ? ORDER BY f.\"Default\" DESC, 2",
                CultureId(), isAudit ? 1 : 0);
        }

        public void CreateRandomiseTourLocationTable()
        {
            // CreateTable leaves an existing table and its rows in place.
            Db(true).CreateTable<CachedTourLocation>();
        }

        public IList<CachedTourLocation> GetCachedTourLocations(Guid tourId)
        {
            // Cache-table ids are bound as Guid values, unlike site queries, which pass key bytes.
            return Db(true).Query<CachedTourLocation>("SELECT * FROM CachedTourLocation WHERE TourId = ? ORDER BY \"Order\"", tourId);
        }

        /// <summary>
        /// Without hasTourId, deletes the orders kept from other duties than the current one.
        /// </summary>
        public void DeleteCachedTourLocation(bool hasTourId, Guid tourId)
        {
            // In the else branch, "IS NOT" treats null as a value. With current duty 7, rows of
            // other duties and rows with no duty are deleted. With no punch response, every row
            // with a duty is deleted.
            if (hasTourId)
                Db(true).Execute("DELETE FROM CachedTourLocation WHERE TourId = ?", tourId);
            else
                Db(true).Execute("DELETE FROM CachedTourLocation WHERE DutyId IS NOT ?", Config.PunchResponseData?.DutyId);
        }

        #endregion

        #region Forms

        public void CreateFormsTables()
        {
            Db(true).CreateTable<CachedFormSchema>();
            Db(true).CreateTable<CachedFormSubmission>();
            Db(true).CreateTable<CachedFormPhoto>();
        }

        /// <summary>
        /// Each published form of the query with its submission, if any: for ad hoc forms the
        /// unfinished one of this duty and employee, else the latest one of the given incident,
        /// tour and tour location. A form not submitted yet gets a new SubmissionId.
        /// </summary>
        public IList<FormItem> GetForms(int employeeId, int dutyId, FormTypeQuery typeQuery = FormTypeQuery.AdhocFormQuery, int incidentTypeId = 0, Guid? incId = null, Guid? tourDefinitionId = null, Guid? tourId = null, Guid? tourDefinitionLocationId = null)
        {
            // Argument order must mirror the ? in the final query: dutyId and employeeId for the
            // COALESCE defaults, then the forms subquery's arguments, then the submission filters.
            var args = new List<object> { dutyId, employeeId };
            string forms;
            if (typeQuery == FormTypeQuery.AdhocFormQuery)
            {
                forms = "SELECT CurrentPublishedId AS PublishedId, DisplayOrder FROM ServiceDelivery_ServiceProfiles_EffectiveDates_Forms WHERE ServiceProfilesEffectiveDatesId = ?";
                // CurrentSiteId throws without a punch response, so ad hoc forms need one.
                args.Add(CurrentProfileDatesId(CurrentSiteId));
            }
            else if (typeQuery == FormTypeQuery.ByTourLocationId || (typeQuery == FormTypeQuery.TourOrIncident && tourDefinitionId.HasValue))
            {
                // A null tourDefinitionId passes "? IS NULL", so every tour definition's form is
                // listed.
                forms = "SELECT CurrentPublishedId AS PublishedId, 0 AS DisplayOrder FROM ServiceDelivery_TourDefinition WHERE (? IS NULL OR Id = ?)";
                args.AddRange(new object[] { Bytes(tourDefinitionId), Bytes(tourDefinitionId) });
            }
            else
            {
                // incidentTypeId 0 passes "? = 0", so every incident type's forms are listed.
                forms = "SELECT CurrentPublishedId AS PublishedId, DisplayOrder FROM ServiceDelivery_IncidentTypes_Forms WHERE (? = 0 OR IncidentTypeId = ?)";
                args.AddRange(new object[] { incidentTypeId, incidentTypeId });
            }

            // Each optional id is passed twice for "(? IS NULL OR column = ?)", and a null id
            // turns its filter off. The AdhocFormQuery flag limits submissions to unfinished ones
            // of this duty and employee, tied to no incident or tour. The last id picks the
            // location for LocationType and Inactive.
            args.AddRange(new object[] { Bytes(incId), Bytes(incId), Bytes(tourId), Bytes(tourId), Bytes(tourDefinitionLocationId), Bytes(tourDefinitionLocationId),
                typeQuery == FormTypeQuery.AdhocFormQuery, dutyId, employeeId, Bytes(tourDefinitionLocationId) });
            // Each form takes its submission with the latest StartDate. A form with none gets a
            // random dashless SubmissionId, Status 0, and the caller's DutyId and EmployeeId. Rows
            // without a PublishedId are dropped.
            return Db().Query<FormItem>("SELECT guid(f.PublishedId) AS PublishedId, COALESCE(guid(s.SubmissionId), lower(hex(randomblob(16)))) AS SubmissionId, " +
                "COALESCE((SELECT l.StatusId FROM ServiceDelivery_FormSubmissionsLog l WHERE l.SubmissionId = s.SubmissionId ORDER BY l.LogDateTime DESC LIMIT 1), 0) AS Status, " +
                "guid(s.IncidentId) AS IncidentId, guid(s.TourId) AS TourId, guid(s.TourDefinitionLocationId) AS TourDefinitionLocationId, " +
                "COALESCE(s.DutyId, ?) AS DutyId, COALESCE(s.EmployeeId, ?) AS EmployeeId, s.StartDate, s.EndDate, loc.TypeId AS LocationType, COALESCE(loc.Inactive, 0) AS Inactive " +
                "FROM (" + forms + ") f LEFT JOIN ServiceDelivery_FormSubmissions s ON s.SubmissionId = (SELECT x.SubmissionId FROM ServiceDelivery_FormSubmissions x " +
                "WHERE x.PublishedId = f.PublishedId AND (? IS NULL OR x.IncidentId = ?) AND (? IS NULL OR x.TourId = ?) AND (? IS NULL OR x.TourDefinitionLocationId = ?) " +
                "AND (? = 0 OR (x.DutyId = ? AND x.EmployeeId = ? AND x.IncidentId IS NULL AND x.TourId IS NULL AND x.EndDate IS NULL)) ORDER BY x.StartDate DESC LIMIT 1) " +
                "LEFT JOIN ServiceDelivery_TourDefinitionLocation dl ON dl.Id = ? LEFT JOIN ServiceDelivery_Location loc ON loc.Id = dl.LocationId " +
                "WHERE f.PublishedId IS NOT NULL ORDER BY f.DisplayOrder",
                args.ToArray());
        }

        public bool UpdateFormDuration(Guid submissionId)
        {
            // Uses the same span rule as tours: form log StatusId values are read against the
            // TourState numbers.
            int? duration = Duration(Db().Query<ServiceDelivery_FormSubmissionsLog>("SELECT * FROM ServiceDelivery_FormSubmissionsLog WHERE SubmissionId = ?", Bytes(submissionId))
                .Select(log => (log.StatusId, log.LogDateTime)));
            return duration != null && Db().Execute("UPDATE ServiceDelivery_FormSubmissions SET Duration = ? WHERE SubmissionId = ?", duration, Bytes(submissionId)) > 0;
        }

        public CachedFormSchema GetCachedFormSchema(Guid publishedId)
        {
            return Db(true).Query<CachedFormSchema>("SELECT * FROM CachedFormSchema WHERE PublishedId = ?", publishedId).FirstOrDefault();
        }

        public CachedFormSubmission GetCachedFormSchemaSubmission(Guid submissionId, Guid publishedId)
        {
            return Db(true).Query<CachedFormSubmission>("SELECT * FROM CachedFormSubmission WHERE SubmissionId = ? AND PublishedId = ?", submissionId, publishedId).FirstOrDefault();
        }

        public IList<CachedFormSubmission> GetCachedFormSubmissionsToProcess(int excludedStatus)
        {
            // Oldest first by CreatedOn.
            return Db(true).Query<CachedFormSubmission>("SELECT * FROM CachedFormSubmission WHERE Status <> ? ORDER BY CreatedOn", excludedStatus);
        }

        /// <summary>
        /// canDelete only ever sets the mark; a later state change keeps it.
        /// </summary>
        public void UpdateCachedFormState(Guid submissionId, FormSubmissionStatus state = FormSubmissionStatus.Ready, bool canDelete = false)
        {
            // MAX keeps an existing mark: with CanDelete already 1, passing false leaves it at 1.
            Db(true).Execute("UPDATE CachedFormSubmission SET Status = ?, CanDelete = MAX(CanDelete, ?) WHERE SubmissionId = ?", (int)state, canDelete, submissionId);
        }

        /// <summary>
        /// Deletes the submissions marked for removal that the gateway has been told of.
        /// </summary>
        public bool DeleteCachedSubmissionRecords()
        {
            // True when at least one row was deleted.
            return Db(true).Execute("DELETE FROM CachedFormSubmission WHERE CanDelete = 1 AND Status = ?", (int)FormSubmissionStatus.NotifiedGateway) > 0;
        }

        public void InsertCachedFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int fieldId, byte[] imageBytes)
        {
            // Deleting first keeps at most one photo per submission, form, section and field.
            DeleteCachedFormPhoto(submissionId, publishedId, sectionId, fieldId);
            Db(true).Insert(new CachedFormPhoto { SubmissionId = submissionId, PublishedId = publishedId, SectionId = sectionId, FieldId = fieldId, ImageBytes = imageBytes });
        }

        public IList<CachedFormPhoto> GetCachedFormPhotos()
        {
            return Db(true).Query<CachedFormPhoto>("SELECT * FROM CachedFormPhoto");
        }

        public void DeleteCachedFormPhoto(Guid submissionId, Guid publishedId, int sectionId, int fieldId)
        {
            Db(true).Execute("DELETE FROM CachedFormPhoto WHERE SubmissionId = ? AND PublishedId = ? AND SectionId = ? AND FieldId = ?", submissionId, publishedId, sectionId, fieldId);
        }

        #endregion

        #region Service profile

        /// <summary>
        /// The site's service profile when it has a briefing, else null.
        /// </summary>
        public ServiceDelivery_ServiceProfiles GetBriefing(int siteId)
        {
            ServiceDelivery_ServiceProfiles profile = CurrentProfile(siteId);
            // Both a missing profile and a profile without Briefing give null.
            return profile != null && profile.Briefing ? profile : null;
        }

        /// <summary>
        /// The service profile of the site the employee is on duty at.
        /// </summary>
        public ServiceDelivery_ServiceProfiles GetHeartbeatInfo()
        {
            // CurrentSiteId throws without a punch response.
            return CurrentProfile(CurrentSiteId);
        }

        public ServiceDelivery_Heartbeat GetLatestHeartbeat(int dutyId)
        {
            // The duty's newest heartbeat, or null when it has none.
            return Db().Query<ServiceDelivery_Heartbeat>("SELECT * FROM ServiceDelivery_Heartbeat WHERE DutyId = ? ORDER BY LastUpdated DESC LIMIT 1", dutyId).FirstOrDefault();
        }

        #endregion
    }
}
