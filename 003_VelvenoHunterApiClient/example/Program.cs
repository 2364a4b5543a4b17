// Example of the back-office calls of Velveno.Hunter.Api.Client: the admin clients that the phone
// app never calls (reference data, groupings, hunter authorizations, AI results, reporting).
// It runs them against the hunter API at BASE_URL, such as the stand-in server, and prints what comes back.
//
//   dotnet run --project 003_VelvenoHunterApiClient/example -- BASE_URL COMMAND [ARGS]
//
//   seed FILE                                  reference data from a JSON file (see refdata.json)
//   groupings                                  groupings and their species
//   authorize USER_ID GROUPING_REF HUNTING_MODE_REF [DEPARTMENT]
//   unauthorize USER_ID GROUPING_REF HUNTING_MODE_REF [DEPARTMENT]
//   ia-result DECLARATION_ID ID_TAKE SPECIES AGE GENDER
//   export SEASON [DEPARTMENT]                 e.g. export 2026-2027 80
//
// The admin clients send no token: the server is expected to keep these routes for the back office.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velveno.Hunter.Api.Client.Example
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 2)
            {
                return Usage();
            }

            var httpClient = new HttpClient(new PrintingHandler(new HttpClientHandler()))
            {
                BaseAddress = new Uri(args[0])
            };
            IHttpClient client = new HttpClientProxy(httpClient);

            switch (args[1])
            {
                case "seed" when args.Length == 3:
                    await Seed(client, args[2]);
                    return 0;
                case "groupings" when args.Length == 2:
                    await Groupings(client);
                    return 0;
                case "authorize" when args.Length is 5 or 6:
                    Print(await new HunterGroupingClient(client).InsertOrUpdate(
                        int.Parse(args[2]), int.Parse(args[3]), args.ElementAtOrDefault(5), int.Parse(args[4]), DateTime.Now));
                    return 0;
                case "unauthorize" when args.Length is 5 or 6:
                    Print(await new HunterGroupingClient(client).Delete(
                        int.Parse(args[2]), int.Parse(args[3]), args.ElementAtOrDefault(5), int.Parse(args[4])));
                    return 0;
                case "ia-result" when args.Length == 7:
                    await IaResult(client, Guid.Parse(args[2]), int.Parse(args[3]), args[4], args[5], args[6]);
                    return 0;
                case "export" when args.Length is 3 or 4:
                    await Export(client, args[2], args.ElementAtOrDefault(3));
                    return 0;
                default:
                    return Usage();
            }
        }

        /// <summary>
        /// Sends the file in the order the references need: categories before species, groupings
        /// before their hunting modes, species links and quotas.
        /// </summary>
        private static async Task Seed(IHttpClient client, string file)
        {
            var data = JsonConvert.DeserializeObject<ReferenceData>(File.ReadAllText(file));

            var categoryClient = new SpeciesCategoryClient(client);
            foreach (var category in data.SpeciesCategories)
            {
                await categoryClient.InsertOrUpdate(category);
            }

            var speciesClient = new SpeciesClient(client);
            foreach (var species in data.Species)
            {
                await speciesClient.InsertOrUpdate(species);
            }

            var departmentClient = new DepartmentClient(client);
            foreach (var department in data.Departments)
            {
                await departmentClient.InsertOrUpdate(department);
            }

            var groupingClient = new GroupingClient(client);
            foreach (var grouping in data.Groupings)
            {
                await groupingClient.InsertOrUpdate(grouping);
            }

            var huntingModeGroupingClient = new HuntingModeGroupingClient(client);
            foreach (var huntingModeGrouping in data.HuntingModeGroupings)
            {
                await huntingModeGroupingClient.InsertOrUpdate(huntingModeGrouping);
            }

            var speciesGroupingClient = new SpeciesGroupingClient(client);
            foreach (var speciesGrouping in data.SpeciesGroupings)
            {
                await speciesGroupingClient.InsertOrUpdate(speciesGrouping);
            }

            var quotaClient = new QuotaClient(client);
            foreach (var groupingQuotas in data.Quotas)
            {
                await quotaClient.InsertOrUpdate(groupingQuotas.ReferenceId, groupingQuotas.Quotas, groupingQuotas.DepartmentCode);
            }

            var appVersionClient = new AppVersionClient(client);
            foreach (var appVersion in data.AppVersions)
            {
                await appVersionClient.InsertOrUpdate(appVersion);
            }

            Console.WriteLine($"Seeded {data.SpeciesCategories.Count} categories, {data.Species.Count} species, {data.Departments.Count} departments, "
                + $"{data.Groupings.Count} groupings, {data.Quotas.Sum(q => q.Quotas.Count)} quotas, {data.AppVersions.Count} app versions.");
        }

        /// <summary>
        /// Lists every grouping, then each reference id on its own with the species linked to it.
        /// </summary>
        private static async Task Groupings(IHttpClient client)
        {
            var groupingClient = new GroupingClient(client);
            var speciesGroupingClient = new SpeciesGroupingClient(client);

            var groupings = await groupingClient.GetAll();
            Print(groupings);

            foreach (var referenceId in (groupings ?? new List<GroupingDto>()).Select(g => g.ReferenceId).Distinct())
            {
                foreach (var grouping in await groupingClient.Get(referenceId) ?? new List<GroupingDto>())
                {
                    // Without a department code the server lists the species of every department.
                    Console.WriteLine($"Species of {grouping.ReferenceId} {grouping.Name} ({grouping.DepartmentCode ?? "national: all departments"}):");
                    Print(await speciesGroupingClient.GetAll(grouping.ReferenceId, grouping.DepartmentCode));
                }
            }
        }

        /// <summary>
        /// What the AI service does once it has read the pictures of a take: post its result, then
        /// have the hunter's phone notified.
        /// </summary>
        private static async Task IaResult(IHttpClient client, Guid declarationId, int idTake, string species, string age, string gender)
        {
            var declarationClient = new DeclarationClient(client);
            var result = new DeclarationDetailsDto
            {
                DeclarationId = declarationId,
                IdTake = idTake,
                Specie = species,
                Specie_Score = 0.94f,
                Age = age,
                Age_Score = 0.87f,
                Gender = gender,
                Gender_Score = 0.81f,
                State = "IaResultsReady"
            };

            await declarationClient.UpdateDetails(result);
            await declarationClient.NotifyIaReady(result);
        }

        private static async Task Export(IHttpClient client, string season, string departmentCode)
        {
            var response = await new DataExportClient(client).GetReporting(season, departmentCode);
            Console.WriteLine($"Content-Type: {response.Content.Headers.ContentType}");
            Console.WriteLine(await response.Content.ReadAsStringAsync());
        }

        private static void Print(object value)
        {
            Console.WriteLine(JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        private static int Usage()
        {
            Console.Error.WriteLine("usage: BASE_URL seed FILE | groupings | authorize USER_ID GROUPING_REF HUNTING_MODE_REF [DEPARTMENT]"
                + " | unauthorize USER_ID GROUPING_REF HUNTING_MODE_REF [DEPARTMENT] | ia-result DECLARATION_ID ID_TAKE SPECIES AGE GENDER"
                + " | export SEASON [DEPARTMENT]");
            return 1;
        }
    }

    /// <summary>
    /// The reference-data file: one list per admin client, in the clients' own DTOs.
    /// </summary>
    public class ReferenceData
    {
        public List<SpeciesCategoryDto> SpeciesCategories { get; set; } = new();
        public List<SpeciesDto> Species { get; set; } = new();
        public List<DepartmentDto> Departments { get; set; } = new();
        public List<GroupingDto> Groupings { get; set; } = new();
        public List<HuntingModeGroupingDto> HuntingModeGroupings { get; set; } = new();
        public List<SpeciesGroupingDto> SpeciesGroupings { get; set; } = new();
        public List<GroupingQuotas> Quotas { get; set; } = new();
        public List<AppVersionDto> AppVersions { get; set; } = new();
    }

    /// <summary>
    /// The quotas of one grouping; QuotaClient replaces them all at once.
    /// </summary>
    public class GroupingQuotas
    {
        public int ReferenceId { get; set; }
        public string DepartmentCode { get; set; }
        public List<QuotaDto> Quotas { get; set; } = new();
    }

    /// <summary>
    /// Most admin calls return nothing, so each request prints its route and the server's status.
    /// </summary>
    public class PrintingHandler : DelegatingHandler
    {
        public PrintingHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            Console.WriteLine($"{request.Method} {request.RequestUri.PathAndQuery} -> {(int)response.StatusCode} {response.ReasonPhrase}");
            return response;
        }
    }
}
