/*
 * Base for synchronized records: a Guid primary key for SQLite and a deletion flag that Pull uses
 * to remove local rows.
 */
namespace Velveno.Hunter.Api.Client
{
    using System;
    using Newtonsoft.Json;
    using SQLite;

    /// <summary>
    /// The attribute sends every subclass through SynchroConverter, which writes and reads the
    /// typename property.
    /// </summary>
    [JsonConverter(typeof(SynchroConverter))]
    public abstract class SynchroEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public bool IsDeleted { get; set; }
    }
}
