// Stands in for the Zumero sync server: each site's database, which the devices sync with (the
// app's site database <ZumeroUser>.db3, through the Zumero client's Sync).
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace BackEnd
{
    /// <summary>
    /// The site databases, sites/&lt;ZumeroUser&gt;.db3 in the data folder, each made on first use
    /// from seed/sitedb: schema.sql, then the site's own &lt;ZumeroUser&gt;.sql if there is one.
    /// zumero_syncs records every sync.
    /// </summary>
    public class SiteDatabases
    {
        private readonly string _dir;
        private readonly string _seedDir;

        public SiteDatabases(string dataDir, string seedDir)
        {
            _dir = Path.Combine(dataDir, "sites");
            _seedDir = seedDir;
            Directory.CreateDirectory(_dir);
        }

        /// <summary>
        /// Merges the rows the device sent ({"scheme", "tables": [{"name", "key", "columns",
        /// "rows"}]}, a blob as {"$b": base64}; a table or column new here is added), then answers
        /// {"syncId", "tables"} with every row of the site's database.
        /// </summary>
        public JsonObject Sync(Site site, JsonNode request)
        {
            using var db = Open(site);
            using var transaction = db.BeginTransaction();
            var received = 0;
            foreach (var table in request?["tables"]?.AsArray() ?? new JsonArray())
            {
                received += Merge(db, table.AsObject());
            }
            var syncId = Convert.ToInt32(Scalar(db, "INSERT INTO zumero_syncs (Time, Scheme, RowsReceived) VALUES ($0, $1, $2) RETURNING Id",
                DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff"), request?["scheme"]?.ToString(), received));
            var tables = new JsonArray();
            foreach (var name in Tables(db))
            {
                using var select = Command(db, $"SELECT * FROM {Q(name)}");
                using var reader = select.ExecuteReader();
                var columns = new JsonArray(Enumerable.Range(0, reader.FieldCount).Select(i => (JsonNode)reader.GetName(i)).ToArray());
                var rows = new JsonArray();
                while (reader.Read())
                {
                    rows.Add(new JsonArray(Enumerable.Range(0, reader.FieldCount).Select(i => ToJson(reader.GetValue(i))).ToArray()));
                }
                tables.Add(new JsonObject { ["name"] = name, ["columns"] = columns, ["rows"] = rows });
            }
            transaction.Commit();
            return new JsonObject { ["syncId"] = syncId, ["tables"] = tables };
        }

        /// <summary>
        /// The daily occurrence book's entries of the site's incidents (EntryType 1) and tours (2)
        /// of the duty day (the last three digits of a duty id), each with its latest log's status
        /// and time.
        /// </summary>
        public List<JsonObject> Occurrences(Site site, int day)
        {
            using var db = Open(site);
            using var select = Command(db,
                "SELECT 1 AS EntryType, i.Id, i.Title, l.Comments AS Description, s.Name AS Status, i.IncidentTypeId AS TypeId, t.Name AS TypeName, t.Icon, " +
                "i.EmployeeId, COALESCE(l.LastUpdated, i.LastUpdated) AS LastUpdated FROM ServiceDelivery_Incidents i " +
                "LEFT JOIN ServiceDelivery_IncidentLogs l ON l.Id = (SELECT x.Id FROM ServiceDelivery_IncidentLogs x WHERE x.IncidentId = i.Id ORDER BY x.LastUpdated DESC LIMIT 1) " +
                "LEFT JOIN ServiceDelivery_Status s ON s.Id = l.StatusId LEFT JOIN ServiceDelivery_IncidentTypes t ON t.Id = i.IncidentTypeId " +
                "WHERE i.SiteId = $0 AND i.DutyId % 1000 = $1 " +
                "UNION ALL SELECT 2, r.Id, d.Name, d.Description, st.State, NULL, NULL, NULL, r.EmployeeId, COALESCE(l.LastUpdated, r.StartDate) " +
                "FROM ServiceDelivery_Tour r JOIN ServiceDelivery_TourDefinition d ON d.Id = r.TourDefinitionId " +
                "LEFT JOIN ServiceDelivery_TourLog l ON l.Id = (SELECT x.Id FROM ServiceDelivery_TourLog x WHERE x.TourId = r.Id ORDER BY x.LastUpdated DESC LIMIT 1) " +
                "LEFT JOIN ServiceDelivery_TourLog_State st ON st.Id = l.StateId WHERE d.SiteId = $0 AND r.DutyId % 1000 = $1", site.Id, day);
            using var reader = select.ExecuteReader();
            var entries = new List<JsonObject>();
            while (reader.Read())
            {
                var entry = new JsonObject();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    entry[reader.GetName(i)] = ToJson(reader.GetValue(i));
                }
                entry["Id"] = new Guid((byte[])reader["Id"]);
                entry["LastUpdated"] = DateTime.Parse(reader["LastUpdated"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                entries.Add(entry);
            }
            return entries;
        }

        private SqliteConnection Open(Site site)
        {
            var file = Path.Combine(_dir, site.ZumeroUser + ".db3");
            var isNew = !File.Exists(file);
            var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
            db.Open();
            db.CreateFunction("guid", (string id) => Guid.Parse(id).ToByteArray());
            db.CreateFunction("at", (int minutes) => DateTime.UtcNow.Date.AddMinutes(minutes).ToString("yyyy-MM-dd HH:mm:ss.fff"));
            db.CreateFunction("ago", (int minutes) => DateTime.UtcNow.AddMinutes(-minutes).ToString("yyyy-MM-dd HH:mm:ss.fff"));
            db.CreateFunction("duty", (int dutyId) => dutyId * 1000 + DateTime.UtcNow.DayOfYear);
            if (isNew)
            {
                var seed = new[] { "schema.sql", site.ZumeroUser + ".sql" }.Select(f => Path.Combine(_seedDir, f)).Where(File.Exists);
                Command(db, string.Concat(seed.Select(File.ReadAllText))).ExecuteNonQuery();
            }
            Command(db, "CREATE TABLE IF NOT EXISTS zumero_syncs (Id INTEGER PRIMARY KEY AUTOINCREMENT, Time TEXT NOT NULL, Scheme TEXT, RowsReceived INTEGER NOT NULL)").ExecuteNonQuery();
            return db;
        }

        /// <summary>Inserts or updates each row by its key; returns the number of rows.</summary>
        private static int Merge(SqliteConnection db, JsonObject table)
        {
            var name = table["name"].ToString();
            var columns = table["columns"].AsArray().Select(c => c.ToString()).ToList();
            var key = table["key"]?.AsArray().Select(c => c.ToString()).ToList() ?? new List<string>();
            var existing = Columns(db, name);
            if (existing.Count == 0)
            {
                var keyClause = key.Count > 0 ? $", PRIMARY KEY ({string.Join(", ", key.Select(Q))})" : "";
                Command(db, $"CREATE TABLE {Q(name)} ({string.Join(", ", columns.Select(Q))}{keyClause})").ExecuteNonQuery();
            }
            foreach (var column in columns.Where(c => existing.Count > 0 && !existing.Contains(c)))
            {
                Command(db, $"ALTER TABLE {Q(name)} ADD COLUMN {Q(column)}").ExecuteNonQuery();
            }
            var others = columns.Except(key).ToList();
            var upsert = $"INSERT INTO {Q(name)} ({string.Join(", ", columns.Select(Q))}) VALUES ({string.Join(", ", columns.Select((c, i) => "$" + i))})"
                + (key.Count == 0 ? "" : $" ON CONFLICT ({string.Join(", ", key.Select(Q))}) DO "
                    + (others.Count == 0 ? "NOTHING" : "UPDATE SET " + string.Join(", ", others.Select(c => $"{Q(c)} = excluded.{Q(c)}"))));
            var rows = table["rows"].AsArray();
            foreach (var row in rows)
            {
                Command(db, upsert, row.AsArray().Select(FromJson).ToArray()).ExecuteNonQuery();
            }
            return rows.Count;
        }

        private static List<string> Tables(SqliteConnection db)
        {
            using var reader = Command(db, "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT GLOB 'sqlite_*' AND name NOT GLOB 'zumero_*' ORDER BY name").ExecuteReader();
            var names = new List<string>();
            while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        }

        private static List<string> Columns(SqliteConnection db, string table)
        {
            using var reader = Command(db, "SELECT name FROM pragma_table_info($0)", table).ExecuteReader();
            var names = new List<string>();
            while (reader.Read()) names.Add(reader.GetString(0));
            return names;
        }

        private static SqliteCommand Command(SqliteConnection db, string sql, params object[] args)
        {
            var command = db.CreateCommand();
            command.CommandText = sql;
            for (var i = 0; i < args.Length; i++)
            {
                command.Parameters.AddWithValue("$" + i, args[i] ?? DBNull.Value);
            }
            return command;
        }

        private static object Scalar(SqliteConnection db, string sql, params object[] args)
        {
            using var command = Command(db, sql, args);
            return command.ExecuteScalar();
        }

        private static string Q(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

        private static JsonNode ToJson(object value) => value switch
        {
            byte[] bytes => new JsonObject { ["$b"] = Convert.ToBase64String(bytes) },
            long l => JsonValue.Create(l),
            double d => JsonValue.Create(d),
            string s => JsonValue.Create(s),
            _ => null
        };

        private static object FromJson(JsonNode value) => value switch
        {
            null => null,
            JsonObject blob => Convert.FromBase64String(blob["$b"].ToString()),
            _ when value.GetValueKind() == System.Text.Json.JsonValueKind.String => value.GetValue<string>(),
            _ when value.AsValue().TryGetValue(out long l) => l,
            _ when value.GetValueKind() == System.Text.Json.JsonValueKind.Number => value.GetValue<double>(),
            _ => value.GetValue<bool>() ? 1L : 0L
        };
    }
}
