// Stand-in for the Zumero client library (Zumero.ZumeroClient): syncs a local SQLite file with its
// database on the sync server, here the replacement back end (POST <url>/zumero/<dbname>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SQLite;
using SQLitePCL;

namespace Zumero
{
    /// <summary>
    /// Two-way sync of a local SQLite file. Triggers log each row inserted or updated to
    /// zumero_changes; a table found without them has never been synced, so all its rows are
    /// logged. A sync sends the logged rows, {"scheme", "tables": [{"name", "key", "columns",
    /// "rows": [[value, ...]]}]} with a blob as {"$b": base64}, as the user (basic
    /// authentication), and gets back {"syncId", "tables"} with all the server's rows. Each local
    /// table the server has then holds the server's rows, plus the rows written here meanwhile,
    /// which the next sync sends.
    /// </summary>
    public static class ZumeroClient
    {
        private static readonly HttpClient _http = new HttpClient();

        /// <summary>
        /// Returns the server's number of this sync. Throws when the server refuses it; the local
        /// file is then unchanged, and so it is when cancel is set before the reply is applied.
        /// cipherkey is the key of an encrypted file, null for a plain one.
        /// </summary>
        public static int Sync(string dbfile, string cipherkey, string url, string dbname, string scheme, string user, string password, CancellationToken cancel = default)
        {
            using (SQLiteConnection db = Open(dbfile, cipherkey))
            {
                var sent = new JArray();
                long pushed = 0;
                Write(db, () =>
                {
                    List<string> tables = Tables(db);
                    pushed = db.ExecuteScalar<long>("SELECT COALESCE(MAX(seq), 0) FROM zumero_changes");
                    foreach (string table in tables)
                    {
                        List<Column> columns = db.Query<Column>("SELECT name AS Name, pk AS Pk FROM pragma_table_info(?)", table);
                        JArray rows = Rows(db, $"SELECT * FROM \"{table}\" WHERE rowid IN (SELECT rid FROM zumero_changes WHERE tbl = ?)", table);
                        if (rows.Count > 0)
                        {
                            sent.Add(new JObject
                            {
                                ["name"] = table,
                                ["key"] = new JArray(columns.Where(c => c.Pk > 0).OrderBy(c => c.Pk).Select(c => c.Name)),
                                ["columns"] = new JArray(columns.Select(c => c.Name)),
                                ["rows"] = rows
                            });
                        }
                    }
                });

                var request = new HttpRequestMessage(HttpMethod.Post, url.TrimEnd('/') + "/zumero/" + Uri.EscapeDataString(dbname))
                {
                    Content = new StringContent(new JObject { ["scheme"] = scheme, ["tables"] = sent }.ToString(), Encoding.UTF8, "application/json")
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                HttpResponseMessage response = _http.SendAsync(request, cancel).GetAwaiter().GetResult();
                string body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException($"The sync of {dbname} was refused: {(int)response.StatusCode} {body}");
                }

                JObject reply = JObject.Parse(body);
                cancel.ThrowIfCancellationRequested();
                Write(db, () =>
                {
                    long top = db.ExecuteScalar<long>("SELECT COALESCE(MAX(seq), 0) FROM zumero_changes");
                    db.Execute("DELETE FROM zumero_changes WHERE seq <= ?", pushed);
                    foreach (JObject table in reply["tables"])
                    {
                        string name = (string)table["name"];
                        List<string> local = db.Query<Column>("SELECT name AS Name FROM pragma_table_info(?)", name).Select(c => c.Name).ToList();
                        List<string> columns = table["columns"].Select(c => (string)c).ToList();
                        List<int> kept = Enumerable.Range(0, columns.Count).Where(i => local.Contains(columns[i])).ToList();
                        if (kept.Count == 0)
                        {
                            continue;
                        }

                        db.Execute($"DELETE FROM \"{name}\" WHERE rowid NOT IN (SELECT rid FROM zumero_changes WHERE tbl = ?)", name);
                        string insert = $"INSERT INTO \"{name}\" ({string.Join(", ", kept.Select(i => $"\"{columns[i]}\""))}) VALUES ({string.Join(", ", kept.Select(i => "?"))}) ON CONFLICT DO NOTHING";
                        foreach (JArray row in table["rows"])
                        {
                            db.Execute(insert, kept.Select(i => Value(row[i])).ToArray());
                        }
                    }

                    // The rows just taken from the server were logged by the triggers.
                    db.Execute("DELETE FROM zumero_changes WHERE seq > ?", top);
                });
                return (int)reply["syncId"];
            }
        }

        /// <summary>
        /// Drops the rows written since the last sync; the next sync brings back the server's
        /// versions of those it has.
        /// </summary>
        public static void RevertLocalChanges(string dbfile, string cipherkey)
        {
            using (SQLiteConnection db = Open(dbfile, cipherkey))
            {
                Write(db, () =>
                {
                    foreach (string table in Tables(db))
                    {
                        db.Execute($"DELETE FROM \"{table}\" WHERE rowid IN (SELECT rid FROM zumero_changes WHERE tbl = ?)", table);
                    }

                    db.Execute("DELETE FROM zumero_changes");
                });
            }
        }

        private class Column
        {
            public string Name { get; set; }
            public int Pk { get; set; }
        }

        private static SQLiteConnection Open(string dbfile, string cipherkey)
        {
            var db = new SQLiteConnection(new SQLiteConnectionString(dbfile, false, cipherkey));
            db.BusyTimeout = TimeSpan.FromSeconds(10);
            db.Execute("CREATE TABLE IF NOT EXISTS zumero_changes (seq INTEGER PRIMARY KEY AUTOINCREMENT, tbl TEXT NOT NULL, rid INTEGER NOT NULL)");
            return db;
        }

        /// <summary>
        /// Runs the work holding the file's write lock, so that the app writes nothing meanwhile.
        /// </summary>
        private static void Write(SQLiteConnection db, Action work)
        {
            db.Execute("BEGIN IMMEDIATE");
            try
            {
                work();
                db.Execute("COMMIT");
            }
            catch
            {
                db.Execute("ROLLBACK");
                throw;
            }
        }

        /// <summary>
        /// The file's tables, each given its logging triggers if it has none yet.
        /// </summary>
        private static List<string> Tables(SQLiteConnection db)
        {
            List<string> tables = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT GLOB 'sqlite_*' AND name NOT GLOB 'zumero_*'");
            foreach (string table in tables)
            {
                if (db.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'trigger' AND name = ?", "zumero_insert_" + table) > 0)
                {
                    continue;
                }

                db.Execute($"INSERT INTO zumero_changes (tbl, rid) SELECT ?, rowid FROM \"{table}\"", table);
                foreach (string operation in new[] { "insert", "update" })
                {
                    db.Execute($"CREATE TRIGGER \"zumero_{operation}_{table}\" AFTER {operation} ON \"{table}\" " +
                        $"BEGIN INSERT INTO zumero_changes (tbl, rid) VALUES ('{table.Replace("'", "''")}', NEW.rowid); END");
                }
            }

            return tables;
        }

        private static JArray Rows(SQLiteConnection db, string sql, string arg)
        {
            var rows = new JArray();
            raw.sqlite3_prepare_v2(db.Handle, sql, out sqlite3_stmt statement);
            try
            {
                raw.sqlite3_bind_text(statement, 1, arg);
                while (raw.sqlite3_step(statement) == raw.SQLITE_ROW)
                {
                    var row = new JArray();
                    for (int i = 0; i < raw.sqlite3_column_count(statement); i++)
                    {
                        switch (raw.sqlite3_column_type(statement, i))
                        {
                            case raw.SQLITE_INTEGER: row.Add(raw.sqlite3_column_int64(statement, i)); break;
                            case raw.SQLITE_FLOAT: row.Add(raw.sqlite3_column_double(statement, i)); break;
                            case raw.SQLITE_TEXT: row.Add(raw.sqlite3_column_text(statement, i).utf8_to_string()); break;
                            case raw.SQLITE_BLOB: row.Add(new JObject { ["$b"] = Convert.ToBase64String(raw.sqlite3_column_blob(statement, i).ToArray()) }); break;
                            default: row.Add(JValue.CreateNull()); break;
                        }
                    }

                    rows.Add(row);
                }
            }
            finally
            {
                raw.sqlite3_finalize(statement);
            }

            return rows;
        }

        private static object Value(JToken value)
        {
            switch (value.Type)
            {
                case JTokenType.Integer: return (long)value;
                case JTokenType.Float: return (double)value;
                case JTokenType.String: return (string)value;
                case JTokenType.Object: return Convert.FromBase64String((string)value["$b"]);
                default: return null;
            }
        }
    }
}
