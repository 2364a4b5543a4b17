// Velveno.Server: the in-memory state of the stand-in for the identity API and the hunter API.
// Everything lives here for the life of the process; the seed file gives what no client can
// create (the hunting-title registry and the Calque records). Route handlers lock this object.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Velveno.Hunter.Api.Client;

namespace Velveno.Server;

/// <summary>A row of the hunting-title registry; a Password means the account already exists.</summary>
public class HuntingTitle
{
    public string Login { get; set; }
    public DateTime BirthDay { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Phone { get; set; }
    public DateTime LicenceEndDate { get; set; }
    public string Password { get; set; }

    public string UserName => $"{Login}-{BirthDay:yyyy-MM-dd}";
}

public class SeedFile
{
    public List<HuntingTitle> HuntingTitles { get; set; } = new();
    public List<CalqueSeed> Calques { get; set; } = new();
}

/// <summary>A Calque record of the seed (003's Calque needs a typename in JSON; this does not).</summary>
public class CalqueSeed
{
    public Guid SpeciesId { get; set; }
    public string CalqueName { get; set; }
}

public class Account
{
    public int Id { get; set; }
    public string UserName { get; set; }
    public string Login { get; set; }
    public DateTime BirthDay { get; set; }
    public string Password { get; set; }
    public string Phone { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsController { get; set; }
}

public record Session(string UserName, string ClientId, DateTime Expires);

public record SmsCode(string Code, DateTime Expires);

public class Device
{
    public Guid Id { get; set; }
    public string UserName { get; set; }
    public DateTime LastSynchro { get; set; }
    public string FcmToken { get; set; }
    public string Platform { get; set; }
}

public class GroupingRecord
{
    public Guid Id { get; set; }
    public int ReferenceId { get; set; }
    public string Name { get; set; }
    public string DepartmentCode { get; set; }
    public bool IsTerritoryAvailable { get; set; }
}

public class QuotaRecord
{
    public Quota Quota { get; set; }
    public int? MaxPmaSeasonal { get; set; }
    public bool IsTerritoryAvailable { get; set; }
}

public record Authorization(int UserId, int GroupingReferenceId, string DepartmentCode, int HuntingModeReferenceId);

public record StoredPicture(Guid DeclarationId, string Part, string FileName, byte[] Bytes);

public record Notification(Guid DeviceId, string FcmToken, string Platform, Dictionary<string, string> Data);

public class Store
{
    public const string Hunter = "hunter";
    public const string Controller = "controller";

    // Identity
    public Dictionary<string, HuntingTitle> Registry { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Account> Accounts { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Account> Controllers { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, DateTime> DeletedAt { get; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Session> AccessTokens { get; } = new();
    public Dictionary<string, Session> RefreshTokens { get; } = new();
    public Dictionary<string, SmsCode> SmsCodes { get; } = new(StringComparer.OrdinalIgnoreCase);
    public int NextAccountId { get; set; } = 1;

    // Hunter API reference data (tombstones stay in place with IsDeleted = true)
    public Dictionary<Guid, SpeciesCategory> Categories { get; } = new();
    public Dictionary<Guid, Species> Species { get; } = new();
    public Dictionary<Guid, Department> Departments { get; } = new();
    public Dictionary<Guid, HuntingMode> HuntingModes { get; } = new();
    public Dictionary<Guid, int> HuntingModeReferences { get; } = new();
    public Dictionary<Guid, GroupingRecord> Groupings { get; } = new();
    public Dictionary<Guid, HuntingModeGrouping> HuntingModeGroupings { get; } = new();
    public Dictionary<Guid, (SpeciesGrouping Link, SpeciesGroupingDto Dto)> SpeciesGroupings { get; } = new();
    public Dictionary<Guid, QuotaRecord> Quotas { get; } = new();
    public Dictionary<Guid, AppVersion> AppVersions { get; } = new();
    public Dictionary<Guid, Calque> Calques { get; } = new();
    public Dictionary<Authorization, DateTime> Authorizations { get; } = new();

    // Hunter API data sent by the phones
    public Dictionary<Guid, Declaration> Declarations { get; } = new();
    public Dictionary<Guid, string> DeclarationOwners { get; } = new();
    public Dictionary<Guid, DeclarationDetails> Details { get; } = new();
    public Dictionary<Guid, Device> Devices { get; } = new();
    public List<StoredPicture> Pictures { get; } = new();
    public List<Notification> Notifications { get; } = new();

    public void Load(SeedFile seed)
    {
        foreach (var title in seed.HuntingTitles ?? new())
        {
            title.BirthDay = title.BirthDay.Date;
            Registry[title.UserName] = title;
            if (!string.IsNullOrEmpty(title.Password))
            {
                CreateAccount(title, title.Password, title.Phone);
            }
        }

        foreach (var calque in seed.Calques ?? new())
        {
            var id = KeyId($"calque:{calque.SpeciesId}");
            Calques[id] = new Calque { Id = id, SpeciesId = calque.SpeciesId, CalqueName = calque.CalqueName };
        }
    }

    public Account CreateAccount(HuntingTitle title, string password, string phone)
    {
        var account = new Account
        {
            Id = NextAccountId++,
            UserName = title.UserName,
            Login = title.Login,
            BirthDay = title.BirthDay,
            Password = password,
            Phone = string.IsNullOrEmpty(phone) ? title.Phone : phone,
            FirstName = title.FirstName,
            LastName = title.LastName,
        };
        Accounts[account.UserName] = account;
        return account;
    }

    /// <summary>The hunter or controller behind a bearer token, or null.</summary>
    public Account FindByToken(string authorization, string clientId = null)
    {
        var parts = (authorization ?? "").Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2 || !parts[0].Equals("bearer", StringComparison.OrdinalIgnoreCase)
            || !AccessTokens.TryGetValue(parts[1], out var session) || session.Expires < DateTime.Now
            || (clientId != null && session.ClientId != clientId))
        {
            return null;
        }

        var accounts = session.ClientId == Controller ? Controllers : Accounts;
        return accounts.GetValueOrDefault(session.UserName);
    }

    public void RevokeTokens(string userName)
    {
        foreach (var key in AccessTokens.Where(t => t.Value.UserName == userName).Select(t => t.Key).ToList())
            AccessTokens.Remove(key);
        foreach (var key in RefreshTokens.Where(t => t.Value.UserName == userName).Select(t => t.Key).ToList())
            RefreshTokens.Remove(key);
    }

    /// <summary>Ids of reference rows: readable, e.g. species 7 is 00000002-0000-0000-0000-000000000007.</summary>
    public static Guid RefId(int kind, int reference) => new($"{kind:x8}-0000-0000-0000-{(uint)reference:D12}");

    public static Guid CategoryId(int reference) => RefId(1, reference);
    public static Guid SpeciesId(int reference) => RefId(2, reference);
    public static Guid HuntingModeId(int reference) => RefId(3, reference);
    public static Guid AppVersionId(int build) => RefId(4, build);

    public static Guid GroupingId(int reference, string departmentCode) => KeyId($"grouping:{reference}:{departmentCode}");

    /// <summary>A stable Guid for composite keys (MD5 of the key).</summary>
    public static Guid KeyId(string key) => new(MD5.HashData(Encoding.UTF8.GetBytes(key)));

    public static string Dept(string departmentCode) => string.IsNullOrWhiteSpace(departmentCode) ? null : departmentCode.Trim();

    /// <summary>Local wall-clock time without a kind, so it goes on the wire without an offset.</summary>
    public static DateTime Wall(DateTime value) =>
        DateTime.SpecifyKind(value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value, DateTimeKind.Unspecified);

    /// <summary>Hunting seasons run from 1 July to 30 June.</summary>
    public static DateTime SeasonStart(DateTime date) => new(date.Month >= 7 ? date.Year : date.Year - 1, 7, 1);

    public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    public static SeedFile ReadSeed(string path) => JsonConvert.DeserializeObject<SeedFile>(File.ReadAllText(path));
}
