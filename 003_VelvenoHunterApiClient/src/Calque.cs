/*
 * Synchronized entity that ties a CalqueName to a species through its SpeciesId Guid.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class Calque : SynchroEntity
    {
        public Guid SpeciesId { get; set; }
        public string CalqueName { get; set; }
    }
}
