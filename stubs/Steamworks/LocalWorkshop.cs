// Stands in for a store's workshop servers (Steam Workshop, WeGame space works): items kept in a
// local folder under the user folder, shared by the Steamworks and Rail stand-ins (linked into both).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StoreStandIn
{
    /// <summary>One workshop item as the store keeps it (meta.json beside its content folder).</summary>
    internal class WorkshopItem
    {
        public ulong Id { get; set; }
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public string Metadata { get; set; } = "";
        public string Language { get; set; } = "";
        public string Version { get; set; } = "";
        public string ChangeNote { get; set; } = "";
        public List<string> Tags { get; set; } = new List<string>();
        public Dictionary<string, List<string>> KeyValueTags { get; set; } = new Dictionary<string, List<string>>();
        public ulong Owner { get; set; }
        public uint ConsumerApp { get; set; }
        public int FileType { get; set; }
        public int Visibility { get; set; }
        public uint Created { get; set; }
        public uint Updated { get; set; }
        public uint VotesUp { get; set; }
        public uint VotesDown { get; set; }
        public uint Subscriptions { get; set; }
        public string PreviewFile { get; set; } = "";
        public ulong ContentSize { get; set; }
    }

    /// <summary>What the local user did: subscriptions and votes (user.json).</summary>
    internal class WorkshopUser
    {
        public List<ulong> Subscribed { get; set; } = new List<ulong>();
        /// <summary>1 voted up, -1 voted down.</summary>
        public Dictionary<ulong, int> Votes { get; set; } = new Dictionary<ulong, int>();
        /// <summary>Version of each item last downloaded.</summary>
        public Dictionary<ulong, string> InstalledVersion { get; set; } = new Dictionary<ulong, string>();
    }

    /// <summary>
    /// A workshop in ROOT: items/ID/meta.json, items/ID/content/ (the uploaded files),
    /// items/ID/preview.EXT, installed/ID/ (what a download put on this machine), user.json.
    /// </summary>
    internal class LocalWorkshop
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { WriteIndented = true };
        private readonly Func<string> rootOf;

        public LocalWorkshop(Func<string> rootOf)
        {
            this.rootOf = rootOf;
        }

        public string Root { get { string r = rootOf(); Directory.CreateDirectory(r); return r; } }
        private string ItemsDir { get { return Path.Combine(Root, "items"); } }
        public string ItemDir(ulong id) { return Path.Combine(ItemsDir, id.ToString()); }
        public string ContentDir(ulong id) { return Path.Combine(ItemDir(id), "content"); }
        public string InstallDir(ulong id) { return Path.Combine(Root, "installed", id.ToString()); }

        public static uint Now()
        {
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public WorkshopItem Create(ulong owner, uint consumerApp, int fileType)
        {
            ulong id = All().Select(i => i.Id).DefaultIfEmpty(0UL).Max() + 1;
            var item = new WorkshopItem { Id = id, Owner = owner, ConsumerApp = consumerApp, FileType = fileType, Created = Now(), Updated = Now() };
            Save(item);
            return item;
        }

        public WorkshopItem Load(ulong id)
        {
            string file = Path.Combine(ItemDir(id), "meta.json");
            if (!File.Exists(file)) return null;
            return JsonSerializer.Deserialize<WorkshopItem>(File.ReadAllText(file));
        }

        public void Save(WorkshopItem item)
        {
            Directory.CreateDirectory(ItemDir(item.Id));
            File.WriteAllText(Path.Combine(ItemDir(item.Id), "meta.json"), JsonSerializer.Serialize(item, Json));
        }

        public List<WorkshopItem> All()
        {
            var list = new List<WorkshopItem>();
            if (!Directory.Exists(ItemsDir)) return list;
            foreach (string dir in Directory.GetDirectories(ItemsDir))
            {
                if (ulong.TryParse(Path.GetFileName(dir), out ulong id))
                {
                    var item = Load(id);
                    if (item != null) list.Add(item);
                }
            }
            list.Sort((a, b) => a.Id.CompareTo(b.Id));
            return list;
        }

        /// <summary>Replaces the item's content with a copy of FOLDER. False when FOLDER is missing.</summary>
        public bool SetContent(WorkshopItem item, string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return false;
            string dest = ContentDir(item.Id);
            if (Directory.Exists(dest)) Directory.Delete(dest, true);
            CopyFolder(folder, dest);
            item.ContentSize = FolderSize(dest);
            return true;
        }

        /// <summary>Keeps a copy of the preview image. False when the file is missing.</summary>
        public bool SetPreview(WorkshopItem item, string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return false;
            if (!string.IsNullOrEmpty(item.PreviewFile) && File.Exists(item.PreviewFile)) File.Delete(item.PreviewFile);
            string dest = Path.Combine(ItemDir(item.Id), "preview" + Path.GetExtension(file));
            File.Copy(file, dest, true);
            item.PreviewFile = dest;
            return true;
        }

        /// <summary>Copies the item's content into its install folder. False when it has none.</summary>
        public bool Install(ulong id)
        {
            var item = Load(id);
            if (item == null || !Directory.Exists(ContentDir(id))) return false;
            string dest = InstallDir(id);
            if (Directory.Exists(dest)) Directory.Delete(dest, true);
            CopyFolder(ContentDir(id), dest);
            var user = LoadUser();
            user.InstalledVersion[id] = item.Version ?? "";
            SaveUser(user);
            return true;
        }

        public bool IsInstalled(ulong id)
        {
            return Directory.Exists(InstallDir(id));
        }

        public WorkshopUser LoadUser()
        {
            string file = Path.Combine(Root, "user.json");
            if (!File.Exists(file)) return new WorkshopUser();
            return JsonSerializer.Deserialize<WorkshopUser>(File.ReadAllText(file)) ?? new WorkshopUser();
        }

        public void SaveUser(WorkshopUser user)
        {
            File.WriteAllText(Path.Combine(Root, "user.json"), JsonSerializer.Serialize(user, Json));
        }

        /// <summary>Adds or removes the local user's subscription; the item's count follows.</summary>
        public bool Subscribe(ulong id, bool subscribe)
        {
            var item = Load(id);
            if (item == null) return false;
            var user = LoadUser();
            bool has = user.Subscribed.Contains(id);
            if (subscribe && !has)
            {
                user.Subscribed.Add(id);
                item.Subscriptions++;
            }
            else if (!subscribe && has)
            {
                user.Subscribed.Remove(id);
                if (item.Subscriptions > 0) item.Subscriptions--;
            }
            SaveUser(user);
            Save(item);
            return true;
        }

        public bool IsSubscribed(ulong id)
        {
            return LoadUser().Subscribed.Contains(id);
        }

        /// <summary>Records the local user's vote (1 up, -1 down), replacing an earlier one in the counts.</summary>
        public bool Vote(ulong id, int vote)
        {
            var item = Load(id);
            if (item == null) return false;
            var user = LoadUser();
            if (user.Votes.TryGetValue(id, out int old))
            {
                if (old > 0 && item.VotesUp > 0) item.VotesUp--;
                if (old < 0 && item.VotesDown > 0) item.VotesDown--;
            }
            user.Votes[id] = vote;
            if (vote > 0) item.VotesUp++;
            if (vote < 0) item.VotesDown++;
            SaveUser(user);
            Save(item);
            return true;
        }

        public int MyVote(ulong id)
        {
            return LoadUser().Votes.TryGetValue(id, out int v) ? v : 0;
        }

        public static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        public static ulong FolderSize(string folder)
        {
            if (!Directory.Exists(folder)) return 0;
            ulong size = 0;
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                size += (ulong)new FileInfo(file).Length;
            }
            return size;
        }

        /// <summary>Text search over title and description, required tags (all, or any) and excluded tags.</summary>
        public static bool Matches(WorkshopItem item, string search, List<string> required, List<string> excluded, bool matchAny)
        {
            if (!string.IsNullOrEmpty(search)
                && (item.Title ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) < 0
                && (item.Description ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }
            if (required != null && required.Count > 0)
            {
                bool ok = matchAny ? required.Any(t => item.Tags.Contains(t)) : required.All(t => item.Tags.Contains(t));
                if (!ok) return false;
            }
            if (excluded != null && excluded.Any(t => item.Tags.Contains(t)))
            {
                return false;
            }
            return true;
        }
    }
}
