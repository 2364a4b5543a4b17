/*
 * Join row linking one species to one grouping by their Guids.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class SpeciesGrouping : SynchroEntity
    {
        public Guid SpeciesId { get; set; }

        public Guid GroupingId { get; set; }

        public DateTime UpdatedDate { get; set; }
    }
}
