// Velveno.Server: the back-office side of the hunter API stand-in, i.e. what 003's admin clients
// call: reference data (species categories, species, departments, groupings, hunting modes per
// grouping, quotas, species per grouping, app versions), hunter-grouping authorizations, the IA
// results and their push notification, and the seasonal reporting export (CSV).
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Velveno.Hunter.Api.Client;
using static Velveno.Server.ServerApp;

namespace Velveno.Server;

public static class ReferenceRoutes
{
    private static readonly string[] States = { "WaitingPicturesCapturation", "PicturesReceived", "IaResultsReady", "IaResultsEvaluated" };

    /// <summary>Position of a detail state; a detail's State never goes backwards.</summary>
    public static int StateRank(string state) => Array.IndexOf(States, state);

    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/speciescategory", async (HttpRequest request) =>
        {
            var dto = await ReadJson<SpeciesCategoryDto>(request);
            lock (store)
            {
                var id = Store.CategoryId(dto.IdReferenceSource);
                store.Categories[id] = new SpeciesCategory { Id = id, Name = dto.Name };
                return Results.Ok();
            }
        });

        app.MapPost("/species", async (HttpRequest request) =>
        {
            var dto = await ReadJson<SpeciesDto>(request);
            lock (store)
            {
                var id = Store.SpeciesId(dto.IdReferenceSource);
                var species = store.Species.GetValueOrDefault(id) ?? new Species { Id = id, ShowInDeclaration = true };
                species.Name = dto.Name;
                species.CategoryId = Store.CategoryId(dto.IdCategoryReferenceSource);
                species.IsGeolocationMandatory = dto.IsGeolocationMandatory ?? species.IsGeolocationMandatory;
                species.MaxPerDeclaration = dto.MaxPerDeclaration ?? species.MaxPerDeclaration;
                species.MaxPerDay = dto.MaxPerDay ?? species.MaxPerDay;
                store.Species[id] = species;
                return Results.Ok();
            }
        });

        app.MapPost("/department", async (HttpRequest request) =>
        {
            var dto = await ReadJson<DepartmentDto>(request);
            lock (store)
            {
                var id = Store.KeyId($"department:{dto.Code}");
                store.Departments[id] = new Department { Id = id, Code = dto.Code, Name = dto.Name };
                return Results.Ok();
            }
        });

        app.MapPost("/appversion", async (HttpRequest request) =>
        {
            var dto = await ReadJson<AppVersionDto>(request);
            lock (store)
            {
                var id = Store.AppVersionId(dto.Build);
                store.AppVersions[id] = new AppVersion
                {
                    Id = id, Build = dto.Build, IsMandatory = dto.IsMandatory, Message = dto.Message, PublishingDate = dto.PublishingDate,
                };
                return Results.Ok();
            }
        });

        app.MapPost("/grouping", async (HttpRequest request) =>
        {
            var dto = await ReadJson<GroupingDto>(request);
            lock (store)
            {
                var department = Store.Dept(dto.DepartmentCode);
                var id = Store.GroupingId(dto.ReferenceId, department);
                store.Groupings[id] = new GroupingRecord
                {
                    Id = id, ReferenceId = dto.ReferenceId, Name = dto.Name, DepartmentCode = department, IsTerritoryAvailable = dto.IsTerritoryAvailable,
                };
                return Results.Ok();
            }
        });

        app.MapGet("/grouping/{referenceId:int}", (int referenceId) => ListGroupings(store, referenceId));
        app.MapGet("/grouping", () => ListGroupings(store, null));

        app.MapPost("/huntingmodegrouping", async (HttpRequest request) =>
        {
            var dto = await ReadJson<HuntingModeGroupingDto>(request);
            lock (store)
            {
                var groupingId = Store.GroupingId(dto.ReferenceId, Store.Dept(dto.DepartmentCode));
                if (!store.Groupings.ContainsKey(groupingId))
                {
                    return Results.NotFound();
                }

                var now = DateTime.Now;
                var modeIds = new HashSet<Guid>();
                foreach (var mode in dto.HuntingModes ?? new())
                {
                    var modeId = Store.HuntingModeId(mode.ReferenceId);
                    modeIds.Add(modeId);
                    store.HuntingModeReferences[modeId] = mode.ReferenceId;
                    store.HuntingModes[modeId] = new HuntingMode
                    {
                        Id = modeId, Name = mode.Name, ShouldHideHuntingModeIfOnlyAvailable = mode.ShouldHideHuntingModeIfOnlyAvailable, UpdatedDate = now,
                    };
                    var linkId = Store.KeyId($"huntingmodegrouping:{modeId}:{groupingId}");
                    store.HuntingModeGroupings[linkId] = new HuntingModeGrouping { Id = linkId, HuntingModeId = modeId, GroupingId = groupingId, UpdatedDate = now };
                }

                // The list is the whole set: links not in it become tombstones.
                foreach (var link in store.HuntingModeGroupings.Values.Where(l => l.GroupingId == groupingId && !modeIds.Contains(l.HuntingModeId)))
                {
                    link.IsDeleted = true;
                    link.UpdatedDate = now;
                }

                return Results.Ok();
            }
        });

        app.MapPost("/quota/{referenceId:int}", async (int referenceId, string departmentCode, HttpRequest request) =>
        {
            var dtos = await ReadJson<List<QuotaDto>>(request) ?? new();
            lock (store)
            {
                var groupingId = Store.GroupingId(referenceId, Store.Dept(departmentCode));
                if (!store.Groupings.ContainsKey(groupingId))
                {
                    return Results.NotFound();
                }

                // The list replaces the grouping's quotas: the old ones become tombstones.
                foreach (var old in store.Quotas.Values.Where(q => q.Quota.GroupingId == groupingId))
                {
                    old.Quota.IsDeleted = true;
                }

                foreach (var dto in dtos)
                {
                    var endDate = Store.Wall(dto.EndDate);
                    var id = Store.KeyId($"quota:{groupingId}:{dto.QuotaReference?.ToString() ?? endDate.ToString("O")}");
                    store.Quotas[id] = new QuotaRecord
                    {
                        MaxPmaSeasonal = dto.MaxPmaSeasonal,
                        IsTerritoryAvailable = dto.IsTerritoryAvailable,
                        Quota = new Quota
                        {
                            Id = id, GroupingId = groupingId, EndDate = endDate, CanHunting = dto.CanHunting, SampleRate = dto.SampleRate,
                            MaxCollective = dto.MaxCollective, Level1Collective = dto.Level1Collective, Level2Collective = dto.Level2Collective,
                            MaxDailyIndividual = dto.MaxDailyIndividual, MaxWeeklyIndividual = dto.MaxWeeklyIndividual,
                            MaxMonthlyIndividual = dto.MaxMonthlyIndividual, MaxSeasonalIndividual = dto.MaxSeasonalIndividual,
                            IsIaSamplingAnalysisActive = dto.IsIaSamplingAnalysisActive,
                        },
                    };
                }

                return Results.Ok();
            }
        });

        app.MapGet("/speciesgrouping/{referenceGroupingId:int}", (int referenceGroupingId) => ListSpeciesGroupings(store, referenceGroupingId, null));
        app.MapGet("/speciesgrouping/{referenceGroupingId:int}/{departmentCode}", (int referenceGroupingId, string departmentCode) =>
            ListSpeciesGroupings(store, referenceGroupingId, departmentCode));
        app.MapPost("/speciesgrouping", async (HttpRequest request) => SetSpeciesGrouping(store, await ReadJson<SpeciesGroupingDto>(request), false));
        app.MapPost("/speciesgrouping/delete", async (HttpRequest request) => SetSpeciesGrouping(store, await ReadJson<SpeciesGroupingDto>(request), true));

        // Authorizations: the URL ends with '?' or '&' and carries no body.
        app.MapPost("/huntergrouping/{userId:int}/{referenceId:int}/{huntingModeId:int}",
            (int userId, int referenceId, int huntingModeId, string authorizationDate, int? lastHunterId) =>
                Authorize(store, new(userId, referenceId, null, huntingModeId), false, authorizationDate, lastHunterId));
        app.MapPost("/huntergrouping/{userId:int}/{referenceId:int}/{huntingModeId:int}/{departmentCode}",
            (int userId, int referenceId, int huntingModeId, string departmentCode, string authorizationDate, int? lastHunterId) =>
                Authorize(store, new(userId, referenceId, Store.Dept(departmentCode), huntingModeId), false, authorizationDate, lastHunterId));
        app.MapPost("/huntergrouping/{userId:int}/{referenceId:int}/{huntingModeId:int}/delete",
            (int userId, int referenceId, int huntingModeId, string authorizationDate, int? lastHunterId) =>
                Authorize(store, new(userId, referenceId, null, huntingModeId), true, authorizationDate, lastHunterId));
        app.MapPost("/huntergrouping/{userId:int}/{referenceId:int}/{huntingModeId:int}/{departmentCode}/delete",
            (int userId, int referenceId, int huntingModeId, string departmentCode, string authorizationDate, int? lastHunterId) =>
                Authorize(store, new(userId, referenceId, Store.Dept(departmentCode), huntingModeId), true, authorizationDate, lastHunterId));

        // The IA's results for one take.
        app.MapPost("/declaration/{declarationId:guid}/details", async (Guid declarationId, HttpRequest request) =>
        {
            var dto = await ReadJson<DeclarationDetailsDto>(request);
            lock (store)
            {
                var detail = store.Details.Values.FirstOrDefault(d => d.DeclarationId == declarationId && d.IdTake == dto.IdTake);
                if (detail == null)
                {
                    return Results.NotFound();
                }

                detail.SpecieIa = dto.Specie;
                detail.SpecieConfidenceScore = dto.Specie_Score;
                detail.AgeIa = dto.Age;
                detail.AgeConfidenceScore = dto.Age_Score;
                detail.GenderIa = dto.Gender;
                detail.GenderConfidenceScore = dto.Gender_Score;
                var state = dto.State ?? "IaResultsReady";
                if (StateRank(state) > StateRank(detail.State))
                {
                    detail.State = state;
                }

                detail.UpdatedDate = DateTime.Now;
                return Results.Ok();
            }
        });

        // No body is bound: the client posts "" labelled as JSON.
        app.MapPost("/declaration/{declarationId:guid}/notifyIaReady/{idTake:int}", (Guid declarationId, int idTake) =>
        {
            lock (store)
            {
                if (!store.Declarations.TryGetValue(declarationId, out var declaration))
                {
                    return Results.NotFound();
                }

                var owner = store.DeclarationOwners.GetValueOrDefault(declarationId);
                // The data keys the app's notification handler reads (id opens the declaration).
                var data = new Dictionary<string, string>
                {
                    ["id"] = declarationId.ToString(),
                    ["idTake"] = idTake.ToString(CultureInfo.InvariantCulture),
                    ["species"] = store.Species.GetValueOrDefault(declaration.SpeciesId)?.Name ?? declaration.SpeciesId.ToString(),
                    ["date"] = declaration.DeclarationDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                    ["hour"] = declaration.DeclarationDate.ToString("HH:mm", CultureInfo.InvariantCulture),
                };
                var devices = store.Devices.Values.Where(d => d.UserName == owner && !string.IsNullOrEmpty(d.FcmToken)).ToList();
                var text = string.Join(", ", data.Select(kv => $"{kv.Key}={kv.Value}"));
                if (devices.Count == 0)
                {
                    Console.WriteLine($"[push] no device token known for {owner}; would send data {{{text}}}");
                }

                // No push message leaves this process: for each of the owner's devices that has a
                // token, the handler only adds a Notification to the store and writes a console
                // line. A real push would reach the phone. Here the data can only be checked
                // through Store.Notifications or the console.
                foreach (var device in devices)
                {
                    store.Notifications.Add(new Notification(device.Id, device.FcmToken, device.Platform, data));
                    Console.WriteLine($"[push] to {owner}, device {device.Id} ({device.Platform}) token {device.FcmToken}: data {{{text}}}");
                }

                return Results.Ok();
            }
        });

        app.MapGet("/dataexport/boreporting", (string season, string departmentCode) =>
        {
            if (string.IsNullOrEmpty(season) || season.Length < 4 || !int.TryParse(season[..4], out var year))
            {
                return Results.BadRequest("season must start with its first year, e.g. 2025-2026");
            }

            lock (store)
            {
                return Results.Text(Reporting(store, new DateTime(year, 7, 1), Store.Dept(departmentCode)), "text/csv; charset=utf-8", Encoding.UTF8);
            }
        });
    }

    private static IResult ListGroupings(Store store, int? referenceId)
    {
        lock (store)
        {
            return Json(store.Groupings.Values
                .Where(g => referenceId == null || g.ReferenceId == referenceId)
                .Select(g => new GroupingDto { ReferenceId = g.ReferenceId, Name = g.Name, DepartmentCode = g.DepartmentCode, IsTerritoryAvailable = g.IsTerritoryAvailable })
                .ToList());
        }
    }

    private static IResult ListSpeciesGroupings(Store store, int referenceGroupingId, string departmentCode)
    {
        lock (store)
        {
            var department = Store.Dept(departmentCode);
            return Json(store.SpeciesGroupings.Values
                .Where(s => !s.Link.IsDeleted && s.Dto.ReferenceGroupingId == referenceGroupingId && (department == null || s.Dto.DepartmentCode == department))
                .Select(s => s.Dto)
                .ToList());
        }
    }

    private static IResult SetSpeciesGrouping(Store store, SpeciesGroupingDto dto, bool delete)
    {
        lock (store)
        {
            dto.DepartmentCode = Store.Dept(dto.DepartmentCode);
            var groupingId = Store.GroupingId(dto.ReferenceGroupingId, dto.DepartmentCode);
            var speciesId = Store.SpeciesId(dto.ReferenceSpeciesId);
            var id = Store.KeyId($"speciesgrouping:{speciesId}:{groupingId}");
            if (delete && !store.SpeciesGroupings.ContainsKey(id))
            {
                return Results.NotFound();
            }

            var link = new SpeciesGrouping { Id = id, SpeciesId = speciesId, GroupingId = groupingId, UpdatedDate = DateTime.Now, IsDeleted = delete };
            store.SpeciesGroupings[id] = (link, dto);
            return Results.Ok();
        }
    }

    private static IResult Authorize(Store store, Authorization key, bool delete, string authorizationDate, int? lastHunterId)
    {
        var date = string.IsNullOrEmpty(authorizationDate) ? DateTime.Now : JsonConvert.DeserializeObject<DateTime>($"\"{authorizationDate}\"");
        lock (store)
        {
            int lines;
            if (delete)
            {
                lines = store.Authorizations.Remove(key) ? 1 : 0;
            }
            else
            {
                store.Authorizations[key] = date;
                lines = 1;
            }

            return Json(new HunterGroupingAuthorizationUpdate { NumbersOfLine = lines, AuthorizationDate = date, LastHunterId = lastHunterId ?? key.UserId });
        }
    }

    private static string Reporting(Store store, DateTime seasonStart, string departmentCode)
    {
        var csv = new StringBuilder("DeclarationId;Hunter;DeclarationDate;Species;HuntingMode;DepartmentCode;Quantity;Latitude;Longitude;Territory;Gift;SampleCount;SynchronizedSampleCount\n");
        var rows = store.Declarations.Values
            .Where(d => !d.IsDeleted && d.DeclarationDate >= seasonStart && d.DeclarationDate < seasonStart.AddYears(1))
            .Where(d => departmentCode == null || d.DepartmentCode == departmentCode)
            .OrderBy(d => d.DeclarationDate);
        foreach (var d in rows)
        {
            var fields = new object[]
            {
                d.Id, store.DeclarationOwners.GetValueOrDefault(d.Id), d.DeclarationDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                store.Species.GetValueOrDefault(d.SpeciesId)?.Name ?? d.SpeciesId.ToString(),
                store.HuntingModes.GetValueOrDefault(d.HuntingModeId)?.Name ?? d.HuntingModeId.ToString(),
                d.DepartmentCode, d.Quantity, d.Latitude, d.Longitude, d.Territory, d.Gift, d.SampleCount, d.SynchronizedSampleCount,
            };
            csv.AppendLine(string.Join(';', fields.Select(f => Cell(Convert.ToString(f, CultureInfo.InvariantCulture)))));
        }

        return csv.ToString();
    }

    private static string Cell(string value) =>
        value != null && value.IndexOfAny(new[] { ';', '"', '\n' }) >= 0 ? $"\"{value.Replace("\"", "\"\"")}\"" : value;
}
