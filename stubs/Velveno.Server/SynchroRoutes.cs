// Velveno.Server: the synchronisation side of the hunter API stand-in, i.e. what 003's
// SynchroClient.Run calls (bearer token of a hunter): app versions, begin, push of declarations
// and their details, pictures, pull of everything the hunter needs (with per-hunter grouping
// totals computed from the declarations received), and end (keeps the device's FCM token).
using System.Globalization;
using Newtonsoft.Json;
using Velveno.Hunter.Api.Client;
using static Velveno.Server.ServerApp;

namespace Velveno.Server;

public static class SynchroRoutes
{
    public static void Map(WebApplication app, Store store)
    {
        app.MapGet("/synchro/appVersions", (HttpRequest request) =>
        {
            lock (store)
            {
                return Hunter(store, request) == null
                    ? Results.StatusCode(401)
                    : Json(store.AppVersions.Values.OrderBy(v => v.Build).ToList());
            }
        });

        app.MapGet("/synchro/{deviceId:guid}/begin", (Guid deviceId, HttpRequest request) =>
        {
            lock (store)
            {
                var device = Device(store, request, deviceId);
                return device == null
                    ? Results.StatusCode(401)
                    : Json(new BeginSynchro { LastSynchro = device.LastSynchro, BeginSynchroDate = DateTime.Now });
            }
        });

        app.MapPost("/synchro/{deviceId:guid}", async (Guid deviceId, HttpRequest request) =>
        {
            var entities = await ReadJson<List<SynchroEntity>>(request) ?? new();
            lock (store)
            {
                var device = Device(store, request, deviceId);
                if (device == null)
                {
                    return Results.StatusCode(401);
                }

                foreach (var declaration in entities.OfType<Declaration>())
                {
                    Push(store, device.UserName, declaration);
                }

                foreach (var detail in entities.OfType<DeclarationDetails>())
                {
                    Push(store, device.UserName, detail);
                }

                return Results.Ok();
            }
        });

        app.MapPost("/declaration/{declarationId:guid}/pictures", async (Guid declarationId, HttpRequest request) =>
        {
            if (!request.HasFormContentType)
            {
                return Results.BadRequest();
            }

            var form = await request.ReadFormAsync();
            var files = new List<StoredPicture>();
            foreach (var file in form.Files.Where(f => f.Name is "firstFile" or "secondFile"))
            {
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                files.Add(new StoredPicture(declarationId, file.Name, file.FileName, bytes.ToArray()));
            }

            lock (store)
            {
                var hunter = Hunter(store, request);
                if (hunter == null)
                {
                    return Results.StatusCode(401);
                }

                if (store.DeclarationOwners.GetValueOrDefault(declarationId) != hunter.UserName)
                {
                    return Results.NotFound();
                }

                store.Pictures.AddRange(files);
                // The take waiting for pictures (lowest IdTake first) has them now.
                var take = store.Details.Values
                    .Where(d => d.DeclarationId == declarationId && d.State == "WaitingPicturesCapturation")
                    .OrderBy(d => d.IdTake)
                    .FirstOrDefault();
                if (take != null)
                {
                    take.State = "PicturesReceived";
                    take.UpdatedDate = DateTime.Now;
                }

                Console.WriteLine($"[pictures] {declarationId}: {string.Join(", ", files.Select(f => $"{f.Part} {f.FileName} ({f.Bytes.Length} bytes)"))}; take {take?.IdTake.ToString() ?? "-"}");
                return Results.Ok();
            }
        });

        app.MapGet("/synchro/{deviceId:guid}", (Guid deviceId, HttpRequest request) =>
        {
            lock (store)
            {
                var device = Device(store, request, deviceId);
                return device == null ? Results.StatusCode(401) : Json(Pull(store, store.Accounts[device.UserName], DateTime.Now));
            }
        });

        app.MapPost("/synchro/{deviceId:guid}/end", async (Guid deviceId, HttpRequest request) =>
        {
            var lastSynchro = await ReadJson<DateTime?>(request);
            lock (store)
            {
                var device = Device(store, request, deviceId);
                if (device == null)
                {
                    return Results.StatusCode(401);
                }

                device.LastSynchro = lastSynchro ?? DateTime.Now;
                device.FcmToken = request.Headers["FCM-TOKEN"].FirstOrDefault() ?? device.FcmToken;
                device.Platform = request.Headers["PLATFORM"].FirstOrDefault() ?? device.Platform;
                return Results.Ok();
            }
        });
    }

    private static Account Hunter(Store store, HttpRequest request) => store.FindByToken(request.Headers.Authorization, Store.Hunter);

    /// <summary>The device of the token's hunter, created on first use; null without a valid token.</summary>
    private static Device Device(Store store, HttpRequest request, Guid deviceId)
    {
        var hunter = Hunter(store, request);
        if (hunter == null)
        {
            return null;
        }

        if (!store.Devices.TryGetValue(deviceId, out var device))
        {
            store.Devices[deviceId] = device = new Device { Id = deviceId, LastSynchro = DateTime.MinValue };
        }

        device.UserName = hunter.UserName;
        return device;
    }

    /// <summary>Idempotent; another hunter's declaration is left alone.</summary>
    private static void Push(Store store, string userName, Declaration pushed)
    {
        var owner = store.DeclarationOwners.GetValueOrDefault(pushed.Id);
        if (owner != null && owner != userName)
        {
            return;
        }

        if (store.Declarations.TryGetValue(pushed.Id, out var known))
        {
            pushed.SynchronizedSampleCount = Math.Max(pushed.SynchronizedSampleCount, known.SynchronizedSampleCount);
        }

        store.Declarations[pushed.Id] = pushed;
        store.DeclarationOwners[pushed.Id] = userName;
    }

    /// <summary>The hunter's evaluation is taken; the IA's fields stay the server's and State never goes back.</summary>
    private static void Push(Store store, string userName, DeclarationDetails pushed)
    {
        var owner = store.DeclarationOwners.GetValueOrDefault(pushed.DeclarationId);
        if (owner != null && owner != userName)
        {
            return;
        }

        if (!store.Details.TryGetValue(pushed.Id, out var known))
        {
            store.Details[pushed.Id] = pushed;
            return;
        }

        known.SpecieHunterEvaluation = pushed.SpecieHunterEvaluation ?? known.SpecieHunterEvaluation;
        known.AgeHunterEvaluation = pushed.AgeHunterEvaluation ?? known.AgeHunterEvaluation;
        known.GenderHunterEvaluation = pushed.GenderHunterEvaluation ?? known.GenderHunterEvaluation;
        if (ReferenceRoutes.StateRank(pushed.State) > ReferenceRoutes.StateRank(known.State))
        {
            known.State = pushed.State;
        }

        known.IsDeleted |= pushed.IsDeleted;
        known.UpdatedDate = pushed.UpdatedDate > known.UpdatedDate ? pushed.UpdatedDate : known.UpdatedDate;
    }

    /// <summary>Everything the hunter needs, tombstones included.</summary>
    public static List<SynchroEntity> Pull(Store store, Account hunter, DateTime now)
    {
        var entities = new List<SynchroEntity>();
        entities.AddRange(store.Categories.Values);
        entities.AddRange(store.Species.Values);
        entities.AddRange(store.Departments.Values);
        entities.AddRange(store.HuntingModes.Values);
        entities.AddRange(store.Groupings.Values.Select(g => GroupingFor(store, g, hunter, now)));
        entities.AddRange(store.HuntingModeGroupings.Values);
        entities.AddRange(store.SpeciesGroupings.Values.Select(s => s.Link));
        entities.AddRange(store.Quotas.Values.Select(q => q.Quota));
        entities.AddRange(store.Calques.Values);
        entities.AddRange(store.AppVersions.Values);
        var mine = store.DeclarationOwners.Where(o => o.Value == hunter.UserName).Select(o => o.Key).ToHashSet();
        entities.AddRange(store.Declarations.Values.Where(d => mine.Contains(d.Id)));
        entities.AddRange(store.Details.Values.Where(d => mine.Contains(d.DeclarationId)));
        return entities;
    }

    /// <summary>
    /// The grouping as this hunter sees it: the current quota's limits (the earliest quota ending
    /// after now, as the app's QuotaRepository.UpdateLimit picks it), the collective total over all
    /// hunters this season, the hunter's daily, weekly (fr-FR weeks from Monday), monthly and
    /// seasonal (July to June) totals, and the collective pin as the app's DeclarationService sets it.
    /// </summary>
    public static Grouping GroupingFor(Store store, GroupingRecord record, Account hunter, DateTime now)
    {
        var modeLinks = store.HuntingModeGroupings.Values.Where(l => l.GroupingId == record.Id && !l.IsDeleted).Select(l => l.HuntingModeId).ToList();
        var speciesIds = store.SpeciesGroupings.Values.Where(s => s.Link.GroupingId == record.Id && !s.Link.IsDeleted).Select(s => s.Link.SpeciesId).ToHashSet();
        var declarations = store.Declarations.Values
            .Where(d => !d.IsDeleted && speciesIds.Contains(d.SpeciesId) && modeLinks.Contains(d.HuntingModeId)
                && (record.DepartmentCode == null || d.DepartmentCode == record.DepartmentCode))
            .ToList();
        var seasonStart = Store.SeasonStart(now);
        var season = declarations.Where(d => d.DeclarationDate >= seasonStart && d.DeclarationDate < seasonStart.AddYears(1)).ToList();
        var own = declarations.Where(d => store.DeclarationOwners.GetValueOrDefault(d.Id) == hunter.UserName).ToList();
        var week = WeekOfYear(now);

        var quotaRecord = store.Quotas.Values
            .Where(q => q.Quota.GroupingId == record.Id && !q.Quota.IsDeleted && q.Quota.EndDate > now)
            .OrderBy(q => q.Quota.EndDate)
            .FirstOrDefault();
        var quota = quotaRecord?.Quota;

        var grouping = new Grouping
        {
            Id = record.Id,
            Name = record.Name,
            DepartmentCode = record.DepartmentCode,
            HuntingModes = JsonConvert.SerializeObject(modeLinks.Where(m => Authorized(store, record, m, hunter)).ToList()),
            ShowInDeclaration = true,
            IsTerritoryAvailable = record.IsTerritoryAvailable || (quotaRecord?.IsTerritoryAvailable ?? false),
            UpdatedDate = now,
            // Without a current quota the grouping is closed until the end of the season.
            NextQuotaDate = quota?.EndDate ?? seasonStart.AddYears(1).AddSeconds(-1),
            CanHunting = quota?.CanHunting ?? false,
            MaxCollective = quota?.MaxCollective,
            Level1Collective = quota?.Level1Collective,
            Level2Collective = quota?.Level2Collective,
            MaxDailyIndividual = quota?.MaxDailyIndividual,
            MaxWeeklyIndividual = quota?.MaxWeeklyIndividual,
            MaxMonthlyIndividual = quota?.MaxMonthlyIndividual,
            MaxSeasonalIndividual = quota?.MaxSeasonalIndividual,
            MaxPmaSeasonal = quotaRecord?.MaxPmaSeasonal,
            IsIaSamplingAnalysisActive = quota?.IsIaSamplingAnalysisActive ?? false,
            TotalCollective = season.Sum(d => d.Quantity),
            TotalSeasonalIndividual = own.Where(season.Contains).Sum(d => d.Quantity),
            TotalMonthlyIndividual = own.Where(d => d.DeclarationDate.Year == now.Year && d.DeclarationDate.Month == now.Month).Sum(d => d.Quantity),
            TotalWeeklyIndividual = own.Where(d => d.DeclarationDate.Year == now.Year && WeekOfYear(d.DeclarationDate) == week).Sum(d => d.Quantity),
            TotalDailyIndividual = own.Where(d => d.DeclarationDate.Date == now.Date).Sum(d => d.Quantity),
        };

        // The thresholds and their order are those of DeclarationService.UpdateQuotaOnSpeciesAsync
        // (level 1 orange, level 2 red, the maximum blocked).
        grouping.CollectivePin = grouping.MaxCollective == null && grouping.Level1Collective == null && grouping.Level2Collective == null
            ? CollectivePin.None
            : CollectivePin.Check;
        if (grouping.Level1Collective != null && grouping.TotalCollective >= grouping.Level1Collective)
        {
            grouping.CollectivePin = CollectivePin.WarnCheck;
        }

        if (grouping.Level2Collective != null && grouping.TotalCollective >= grouping.Level2Collective)
        {
            grouping.CollectivePin = CollectivePin.Warn;
        }

        if (grouping.MaxCollective != null && grouping.TotalCollective >= grouping.MaxCollective)
        {
            grouping.CollectivePin = CollectivePin.Blocked;
            grouping.CanHunting = false;
        }

        return grouping;
    }

    /// <summary>A mode with authorization rows for this grouping is open only to the hunters listed.</summary>
    private static bool Authorized(Store store, GroupingRecord record, Guid modeId, Account hunter)
    {
        if (!store.HuntingModeReferences.TryGetValue(modeId, out var modeReference))
        {
            return true;
        }

        var rows = store.Authorizations.Keys
            .Where(a => a.GroupingReferenceId == record.ReferenceId && a.DepartmentCode == record.DepartmentCode && a.HuntingModeReferenceId == modeReference)
            .ToList();
        return rows.Count == 0 || rows.Any(a => a.UserId == hunter.Id);
    }

    // fr-FR's calendar, without needing the culture data installed.
    private static readonly Calendar FrenchCalendar = new GregorianCalendar();

    /// <summary>The app's week number (Infrastructure/DateTimeExtensions.GetWeekOfYear).</summary>
    private static int WeekOfYear(DateTime date) =>
        FrenchCalendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
}
