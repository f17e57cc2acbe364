// Stands in for the cloud service's stored state: accounts, security keys, verification codes,
// meeting rooms, call history, device configs, received logs and reports. In memory only; every
// member is used under Lock.
using System.Text.Json.Nodes;

namespace CloudServer
{
    public class Account
    {
        public long Id;
        public string Phone = "";
        public string Email = "";
        public bool EmailValidated;
        public string Password = "";
        public string Name = "";
        public string DeviceName = "";
        public string Number = "";
        /// <summary>"APP" for users, "BRUCE" for room systems, "ANONYMOUS" for guests.</summary>
        public string Kind = "APP";
        public string DeviceSn = "";
        public string ExtId = "";
        public string ExtUserId = "";
    }

    public class MeetingRoom
    {
        public long Id;
        public string Number = "";
        public string Name = "";
        public string Password = "";
        public long OwnerId;
    }

    public class LogUpload
    {
        public string Path = "";
        public long AccountId;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public string FileName = "";
        public byte[] Data = Array.Empty<byte>();
    }

    public class Cloud
    {
        public readonly object Lock = new object();
        public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
        /// <summary>securityKey → account id; a key is issued at every login.</summary>
        public readonly Dictionary<string, long> SecurityKeys = new Dictionary<string, long>();
        /// <summary>phone → the code last issued for it (register or password reset).</summary>
        public readonly Dictionary<string, string> VerificationCodes = new Dictionary<string, string>();
        public readonly List<MeetingRoom> Rooms = new List<MeetingRoom>();
        public readonly Dictionary<long, List<JsonNode>> CallHistory = new Dictionary<long, List<JsonNode>>();
        public readonly Dictionary<long, JsonObject> DeviceConfigs = new Dictionary<long, JsonObject>();
        public readonly List<LogUpload> LogUploads = new List<LogUpload>();
        public readonly List<string> Reports = new List<string>();
        /// <summary>Raised whenever the enterprise's member list changes (contacts sync version).</summary>
        public int ContactsVersion = 1;

        private long mNextId = 1001;
        private readonly Random mRandom = new Random();

        public Cloud()
        {
            // Two enterprise meeting rooms, one of them protected by a password.
            AddRoom("9000", "Open Room", "", 0);
            AddRoom("9009", "Board Room", "1234", 0);
        }

        public long NextId()
        {
            return mNextId++;
        }

        public MeetingRoom AddRoom(string number, string name, string password, long ownerId)
        {
            MeetingRoom room = new MeetingRoom { Id = NextId(), Number = number, Name = name, Password = password, OwnerId = ownerId };
            Rooms.Add(room);
            return room;
        }

        /// <summary>A new account with its own number and personal meeting room.</summary>
        public Account AddAccount(string kind)
        {
            Account a = new Account { Id = NextId(), Kind = kind };
            a.Number = "8" + a.Id;
            Accounts[a.Id] = a;
            if (kind == "APP")
            {
                AddRoom("9" + a.Id, "Meeting room " + a.Id, "", a.Id);
                ContactsVersion++;
            }
            return a;
        }

        public string IssueKey(Account a)
        {
            string key = Guid.NewGuid().ToString("N");
            SecurityKeys[key] = a.Id;
            return key;
        }

        public Account ByKey(string key)
        {
            long id;
            if (key != null && SecurityKeys.TryGetValue(key, out id) && Accounts.TryGetValue(id, out Account a))
                return a;
            return null;
        }

        public Account ByLogin(string account)
        {
            if (string.IsNullOrEmpty(account))
                return null;
            return Accounts.Values.FirstOrDefault(a => (a.Kind == "APP" || a.Kind == "SDK") && (a.Phone == account || (a.Email != "" && a.Email == account) || a.Number == account));
        }

        public string IssueCode(string action, string phone)
        {
            string code = mRandom.Next(100000, 1000000).ToString();
            VerificationCodes[phone] = code;
            Print("verification code for " + phone + " (" + action + "): " + code);
            return code;
        }

        public bool CheckCode(string phone, string code)
        {
            return !string.IsNullOrEmpty(code) && VerificationCodes.TryGetValue(phone, out string issued) && issued == code;
        }

        /// <summary>Writes one line to the console, where the operator (and the tests) read it.</summary>
        public void Print(string line)
        {
            Console.WriteLine("[cloud] " + line);
            Console.Out.Flush();
        }
    }
}
