/*
 * App release record kept locally; LocalDb.GetAppVersions reads these rows filtered by Build and
 * ordered by PublishingDate.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class AppVersion : SynchroEntity
    {
        public int Build { get; set; }
        public bool IsMandatory { get; set; }
        public string Message { get; set; }
        public DateTime PublishingDate { get; set; }
    }
}
