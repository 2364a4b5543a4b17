/*
 * Locally stored species. Besides its name and category, many quota and counter members are marked
 * Obsolete, and the remaining live fields are ShowInDeclaration, IsGeolocationMandatory and the
 * two per-declaration and per-day caps. Obsolete does not remove a property: it still holds a
 * value and still takes part in reads and writes. Only code that references it gets a warning.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class Species : SynchroEntity
    {
        public string Name { get; set; }
        public Guid CategoryId { get; set; }
        /// <summary>
        /// From here, every member except ShowInDeclaration is marked Obsolete down to
        /// NextQuotaDate. The same limits and totals exist on Grouping and Quota, which have no
        /// such attribute.
        /// </summary>
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public CollectivePin CollectivePin { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? MaxCollective { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? Level1Collective { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? Level2Collective { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? MaxDailyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? MaxMonthlyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? MaxWeeklyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int? MaxSeasonalIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int TotalCollective { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int TotalSeasonalIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int TotalDailyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int TotalMonthlyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public int TotalWeeklyIndividual { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public bool CanHunting { get; set; }
        /// <summary>
        /// ShowInDeclaration is not marked Obsolete, unlike its neighbours.
        /// </summary>
        public bool ShowInDeclaration { get; set; }
        [Obsolete("Property is deprecated since the 0.19.0+2, but may be use for some users who didn't updated their mobile app yet.")]
        public DateTime NextQuotaDate { get; set; }
        /// <summary>
        /// Defaults to false when unset; SpeciesDto carries it as a nullable bool.
        /// </summary>
        public bool IsGeolocationMandatory { get; set; } = false;
        /// <summary>
        /// Both caps default to null, meaning none is set, and line up with MaxPerDeclaration and
        /// MaxPerDay on SpeciesDto.
        /// </summary>
        public int? MaxPerDeclaration { get; set; } = null;
        public int? MaxPerDay { get; set; } = null;
    }
}
