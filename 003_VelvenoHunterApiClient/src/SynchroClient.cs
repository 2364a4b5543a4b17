/*
 * Runs one two-way sync between the device's local database and the server. Run follows a fixed
 * order. It refreshes app versions and stops if a mandatory one applies. It then opens the session
 * and reads the last local sync time, pushes changed declarations and details, uploads picture
 * files, and pulls server entities into the local store. Finally it closes the session and records
 * the device time as the new last sync. The HTTP client is shared, so the bearer, FCM-TOKEN and
 * PLATFORM default headers set here carry over to later requests on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Velveno.Hunter.Api.Client
{
    public class SynchroClient : ISynchroClient
    {
        private readonly IHttpClient client;
        private readonly ILocalDb db;
        private readonly IFileManager fileManager;
        /// <summary>
        /// Build number of the running app; when it is null the mandatory-version check always
        /// answers false, though versions are still pulled and stored.
        /// </summary>
        private readonly int? currentBuild;

        public SynchroClient(IHttpClient client, ILocalDb db, IFileManager fileManager, int? currentBuild)
        {
            this.client = client;
            this.db = db;
            this.fileManager = fileManager;
            this.currentBuild = currentBuild;
        }

        /// <summary>
        /// Placed in every /synchro URL and used as the key of the local device information record.
        /// </summary>
        public Guid DeviceId { get; set; }

        public string FCMToken { get; set; }

        public string Platform { get; set; }

        /// <summary>
        /// A mandatory version ends the run before any push or pull, and EndSynchro is skipped, so
        /// the stored last sync time does not move. Push runs before Pull so local changes since
        /// the last sync are sent before pulled rows replace local ones.
        /// </summary>
        public async Task Run(string token, DateTime mobileDateTime, bool forcePull = false)
        {
            client.AddDefaultAuthorizationHeader(AuthenticationHeaderValue.Parse($"bearer {token}"));
            if (await HasNewMandatoryAppVersion()) return;
            (var beginSynchroResult, var lastClientSynchro) = await this.BeginSynchro();
            await Push(lastClientSynchro);
            await PushPictures();
            await Pull(forcePull);
            // The server's begin date closes the session, while the device's own time becomes the
            // local last sync.
            await EndSynchro(beginSynchroResult.BeginSynchroDate, mobileDateTime);
        }

        /// <summary>
        /// Pulls the version list first so the check sees the server's current flags; the result is
        /// true only when a build number exists and any version the store returns for it is
        /// mandatory.
        /// </summary>
        private async Task<bool> HasNewMandatoryAppVersion()
        {
            await PullAppVersions();
            return this.currentBuild.HasValue && (await this.db.GetAppVersions(this.currentBuild.Value)).Any(appVersion => appVersion.IsMandatory);
        }

        private async Task PullAppVersions()
        {
            var response = await this.client.GetAsync("/synchro/appVersions");
            var responseContent = await response.Content.ReadAsStringAsync();
            var appVersions = JsonConvert.DeserializeObject<List<AppVersion>>(responseContent);
            // Versions flagged deleted are removed locally and the rest are inserted or replaced,
            // so the server's flags are in the store before the mandatory check reads it.
            foreach (var appVersion in appVersions)
            {
                if (appVersion.IsDeleted)
                {
                    await this.db.DeleteAsync(appVersion);
                }
                else
                {
                    await this.db.InsertOrReplaceAsync(appVersion);
                }
            }
        }

        /// <summary>
        /// Returns the server's begin result together with the last local sync time. A device with
        /// no stored information gets DateTime.MinValue, so the local queries in Push filter from
        /// the earliest possible time.
        /// </summary>
        private async Task<(BeginSynchro, DateTime)> BeginSynchro()
        {
            var response = await this.client.GetAsync($"/synchro/{DeviceId}/begin");
            var content = await response.Content.ReadAsStringAsync();
            var beginSynchroResult = JsonConvert.DeserializeObject<BeginSynchro>(content);
            var deviceInformation = await this.db.GetDeviceInformationAsync(DeviceId);
            var lastClientSynchro = DateTime.MinValue;
            if (deviceInformation != null)
            {
                lastClientSynchro = deviceInformation.LastSynchro;
            }

            return (beginSynchroResult, lastClientSynchro);
        }

        private async Task EndSynchro(DateTime beginSynchro, DateTime mobileDateTime)
        {
            // Each header is removed before it is added again, so a later run on the same client
            // does not add a second value. An empty token or platform leaves in place any header
            // set by an earlier run.
            if (!string.IsNullOrEmpty(FCMToken))
            {
                if (client.ContainsDefaultRequestHeader("FCM-TOKEN"))
                    client.RemoveDefaultRequestHeader("FCM-TOKEN");

                client.AddDefaultRequestHeader("FCM-TOKEN", FCMToken);
            }

            if (!string.IsNullOrEmpty(Platform))
            {
                if (client.ContainsDefaultRequestHeader("PLATFORM"))
                    client.RemoveDefaultRequestHeader("PLATFORM");

                client.AddDefaultRequestHeader("PLATFORM", Platform);
            }

            // Sends the begin date the server returned, not the device time.
            await this.client.PostAsync($"/synchro/{DeviceId}/end", beginSynchro);

            var deviceInformation = await this.db.GetDeviceInformationAsync(DeviceId);
            // Only a newly created record takes the current FCM token here; an existing record's
            // token is not touched.
            if (deviceInformation == null)
            {
                deviceInformation = new DeviceInformation { Id = DeviceId, FCMToken = FCMToken };
            }

            // The device clock, not the server date, becomes the time Push filters by on the next
            // run.
            deviceInformation.LastSynchro = mobileDateTime;
            await this.db.InsertOrReplaceAsync(deviceInformation);
        }

        /// <summary>
        /// Sends declarations and details filtered by the last sync time as one mixed list;
        /// SynchroConverter tags each item with its class name when it is serialized.
        /// </summary>
        private async Task Push(DateTime lastClientSynchro)
        {
            var synchroEntities = new List<SynchroEntity>();

            var declarations = await this.db.GetDeclarations(lastClientSynchro);
            synchroEntities.AddRange(declarations);

            var declarationDetails = await this.db.GetDeclarationDetails(lastClientSynchro);
            synchroEntities.AddRange(declarationDetails);
            // A refused push throws, so the run stops before the last sync time moves on.
            (await this.client.PostAsync($"/synchro/{DeviceId}", synchroEntities)).EnsureSuccessStatusCode();
        }

        private async Task Pull(bool force)
        {
            // The force flag goes into the query string as bool.ToString gives it, True or False.
            var response = await this.client.GetAsync($"/synchro/{DeviceId}?force={force}");
            var content = await response.Content.ReadAsStringAsync();
            // SynchroConverter builds each item's concrete subclass from its typename, and the
            // type tests below depend on that.
            var synchroEntities = JsonConvert.DeserializeObject<List<SynchroEntity>>(content);
            foreach (var entity in synchroEntities)
            {
                // Deletion is checked before any type rule, so a deleted entity is removed locally
                // whatever its type.
                if (entity.IsDeleted)
                {
                    await this.db.DeleteAsync(entity);
                    continue;
                }

                if (entity is Declaration)
                {
                    var pulledDeclaration = (Declaration)entity;
                    var localDeclaration = await this.db.GetDeclaration(pulledDeclaration.Id);
                    // Keeps the larger sample count. With 5 locally and 3 pulled, the pulled
                    // declaration is stored with 5. With 3 locally and 5 pulled, it is stored
                    // unchanged with 5.
                    if (localDeclaration != null && localDeclaration.SynchronizedSampleCount > pulledDeclaration.SynchronizedSampleCount)
                    {
                        pulledDeclaration.SynchronizedSampleCount = localDeclaration.SynchronizedSampleCount;
                        await this.db.InsertOrReplaceAsync(pulledDeclaration);
                    }
                    else
                    {
                        await this.db.InsertOrReplaceAsync(entity);
                    }

                    continue;
                }

                if (entity is DeclarationDetails)
                {
                    var pulledDeclarationDetails = (DeclarationDetails)entity;
                    var localDeclarationDetails = await this.db.GetDeclarationDetails(pulledDeclarationDetails.Id);
                    // A local record already at IaResultsEvaluated is not moved back by a server
                    // copy in another state. The state, updated date and three hunter evaluations
                    // stay local, and all other fields come from the server copy.
                    if (localDeclarationDetails != null && localDeclarationDetails.State == "IaResultsEvaluated" && pulledDeclarationDetails.State != "IaResultsEvaluated")
                    {
                        pulledDeclarationDetails.State = localDeclarationDetails.State;
                        pulledDeclarationDetails.UpdatedDate = localDeclarationDetails.UpdatedDate;
                        pulledDeclarationDetails.SpecieHunterEvaluation = localDeclarationDetails.SpecieHunterEvaluation;
                        pulledDeclarationDetails.AgeHunterEvaluation = localDeclarationDetails.AgeHunterEvaluation;
                        pulledDeclarationDetails.GenderHunterEvaluation = localDeclarationDetails.GenderHunterEvaluation;
                        await this.db.InsertOrReplaceAsync(pulledDeclarationDetails);
                    }
                    else
                    {
                        await this.db.InsertOrReplaceAsync(entity);
                    }

                    continue;
                }

                await this.db.InsertOrReplaceAsync(entity);
            }
        }

        /// <summary>
        /// Uploads each picture record the store returns, one request per picture. A failed upload
        /// is logged and its record left unchanged without throwing, so the run still pulls and
        /// closes the session.
        /// </summary>
        private async Task PushPictures()
        {
            var pictures = await this.db.GetDeclarationPictures();
            foreach (var picture in pictures)
            {
                (MemoryStream firstMS, MemoryStream secondMS) = this.fileManager.GetFiles(picture);
                // Disposing the multipart content also disposes the parts added to it, and their
                // streams, once the request has finished.
                using (var content = new MultipartFormDataContent())
                {
                    // Each file is its own part, under the form name firstFile or secondFile with
                    // the picture's file name. A null stream leaves its part out, so a request can
                    // carry two, one or no files.
                    if (firstMS != null)
                    {
                        content.Add(
                            new StreamContent(firstMS)
                            {
                                Headers =
                                     {
                                         ContentLength = firstMS.Length
                                     }
                            }, "firstFile", picture.FirstFileName);
                    }

                    if (secondMS != null)
                    {
                        content.Add(new StreamContent(secondMS)
                        {
                            Headers =
                                     {
                                         ContentLength = secondMS.Length
                                     }
                        }, "secondFile", picture.SecondFileName);
                    }

                    Console.WriteLine($"Sending the request to /declaration/{picture.DeclarationId}/pictures");
                    var response = await this.client.PostAsync($"/declaration/{picture.DeclarationId}/pictures", content);
                    if (response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"{picture.DeclarationId} has successfully sent its pictures");
                        // Only a successful upload marks the picture synchronized and saves it
                        // back to the store.
                        picture.HasBeenSynchronized = true;
                        await this.db.InsertOrReplaceAsync(picture);
                    }
                    else
                    {
                        Console.WriteLine($"Request for {picture.DeclarationId} failed with status {response.StatusCode}");
                        Console.WriteLine($"Request for {picture.DeclarationId} failed because {await response.Content.ReadAsStringAsync()}");
                    }
                }
            }
        }
    }
}
