/*
 * Device row keyed by Id through the SQLite PrimaryKey attribute, so InsertOrReplaceAsync
 * overwrites the existing row.
 */
using System;
using SQLite;

namespace Velveno.Hunter.Api.Client
{
    public class DeviceInformation
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public DateTime LastSynchro { get; set; }
        public string FCMToken { get; set; }
    }
}
