/*
 * Join row linking one hunting mode to one grouping by their Guids.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class HuntingModeGrouping : SynchroEntity
    {
        public Guid HuntingModeId { get; set; }

        public Guid GroupingId { get; set; }

        public DateTime UpdatedDate { get; set; }
    }
}
