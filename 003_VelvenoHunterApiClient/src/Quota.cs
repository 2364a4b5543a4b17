/*
 * Locally stored quota for a grouping: optional collective and individual limits, a sample rate,
 * an end date and flags.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class Quota : SynchroEntity
    {
        public int? MaxCollective { get; set; }
        public int? Level1Collective { get; set; }
        public int? Level2Collective { get; set; }
        public int? MaxDailyIndividual { get; set; }
        public int? MaxMonthlyIndividual { get; set; }
        public int? MaxWeeklyIndividual { get; set; }
        public int? MaxSeasonalIndividual { get; set; }
        public int SampleRate { get; set; }
        public DateTime EndDate { get; set; }
        public bool CanHunting { get; set; }
        /// <summary>
        /// Obsolete only affects code that references SpeciesId; the property stays readable and
        /// writable. GroupingId is the live link.
        /// </summary>
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public Guid SpeciesId { get; set; }
        public Guid GroupingId { get; set; }
        /// <summary>
        /// False unless set.
        /// </summary>
        public bool IsIaSamplingAnalysisActive { get; set; } = false;
    }
}
