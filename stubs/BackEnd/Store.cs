// Stands in for the company's web API: its state, one JSON file per list in the data folder,
// copied from seed/ on first start; blobs are files under blobs/<container>/.
using System.Security.Cryptography;
using System.Text.Json;

namespace BackEnd
{
    public class Store
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { WriteIndented = true, PropertyNameCaseInsensitive = true };

        private readonly string _dir;

        /// <summary>Every handler works under this lock, so the lists and files change one request at a time.</summary>
        public readonly object Sync = new object();

        public Company Company { get; }
        public List<Employee> Employees { get; }
        public List<Manager> Managers { get; }
        public List<Site> Sites { get; }
        public List<Duty> Duties { get; }
        public List<WorkItem> WorkItems { get; }
        public List<Device> Devices { get; }
        public List<Punch> Punches { get; }
        public List<Received> Received { get; }
        /// <summary>Issued OAuth tokens and their expiry (Unix seconds).</summary>
        public Dictionary<string, long> Tokens { get; }
        /// <summary>Key of the shared access signatures, made on first start.</summary>
        public string SasSecret { get; }

        public Store(string dir, string seedDir)
        {
            _dir = Path.GetFullPath(dir);
            if (!File.Exists(Path.Combine(_dir, "company.json")))
            {
                Seed(seedDir);
            }
            Company = Read<Company>("company.json");
            Employees = Read<List<Employee>>("employees.json");
            Managers = Read<List<Manager>>("managers.json");
            Sites = Read<List<Site>>("sites.json");
            Duties = Read<List<Duty>>("duties.json");
            WorkItems = Read<List<WorkItem>>("workitems.json");
            Devices = Read<List<Device>>("devices.json");
            Punches = Read<List<Punch>>("punches.json");
            Received = Read<List<Received>>("received.json");
            Tokens = Read<Dictionary<string, long>>("tokens.json");
            var secretFile = Path.Combine(_dir, "sas.key");
            if (!File.Exists(secretFile))
            {
                File.WriteAllText(secretFile, Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)));
            }
            SasSecret = File.ReadAllText(secretFile);
        }

        public string Dir => _dir;

        /// <summary>Writes one list back to its file, e.g. Save("devices.json", Devices).</summary>
        public void Save(string name, object value) => File.WriteAllText(Path.Combine(_dir, name), JsonSerializer.Serialize(value, Json));

        /// <summary>One line a request: time, status, method, path with query, body.</summary>
        public void Log(string method, string path, int status, string body) =>
            File.AppendAllText(Path.Combine(_dir, "requests.log"), $"{DateTime.UtcNow:O} {status} {method} {path} {body?.ReplaceLineEndings(" ")}\n");

        /// <summary>The file of a blob, or null for a name that would leave its container.</summary>
        public string BlobFile(string container, string name)
        {
            var root = Path.Combine(_dir, "blobs", container);
            var file = Path.GetFullPath(Path.Combine(root, name));
            return file.StartsWith(root + Path.DirectorySeparatorChar) ? file : null;
        }

        private T Read<T>(string name) where T : new()
        {
            var file = Path.Combine(_dir, name);
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), Json) : new T();
        }

        /// <summary>Copies the seed's lists, publishes its forms (seed/forms/*.json as blobs of the forms container) and its logo.</summary>
        private void Seed(string seedDir)
        {
            Directory.CreateDirectory(Path.Combine(_dir, "blobs", "forms"));
            foreach (var file in Directory.GetFiles(seedDir))
            {
                File.Copy(file, Path.Combine(_dir, Path.GetFileName(file)), true);
            }
            foreach (var form in Directory.GetFiles(Path.Combine(seedDir, "forms"), "*.json"))
            {
                File.Copy(form, Path.Combine(_dir, "blobs", "forms", Path.GetFileName(form)), true);
            }
        }
    }
}
