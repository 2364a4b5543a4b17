/*
 * Locally stored grouping: quota limits, running totals and flags for one grouping. The nullable
 * Max and Level values may be absent, while the Total counters always hold a number.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class Grouping : SynchroEntity
    {
        public string Name { get; set; }
        public DateTime NextQuotaDate { get; set; }
        public bool CanHunting { get; set; }
        public string HuntingModes { get; set; }
        public string DepartmentCode { get; set; }
        public CollectivePin CollectivePin { get; set; }
        public int TotalCollective { get; set; }
        /// <summary>
        /// Level thresholds and MaxCollective are nullable, unlike TotalCollective, which defaults
        /// to zero.
        /// </summary>
        public int? Level1Collective { get; set; }
        public int? Level2Collective { get; set; }
        public bool IsTerritoryAvailable { get; set; }
        public int? MaxCollective { get; set; }
        public int TotalDailyIndividual { get; set; }
        public int TotalWeeklyIndividual { get; set; }
        public int TotalMonthlyIndividual { get; set; }
        public int TotalSeasonalIndividual { get; set; }
        /// <summary>
        /// These four individual limits mirror the Total counters above, one per period, but each
        /// may be null.
        /// </summary>
        public int? MaxDailyIndividual { get; set; }
        public int? MaxMonthlyIndividual { get; set; }
        public int? MaxWeeklyIndividual { get; set; }
        public int? MaxSeasonalIndividual { get; set; }
        public bool ShowInDeclaration { get; set; }
        /// <summary>
        /// Set by the synchronized data; none of the LocalDb queries filter on this date.
        /// </summary>
        public DateTime UpdatedDate { get; set; }
        public int? MaxPmaSeasonal { get; set; }
        public bool IsIaSamplingAnalysisActive { get; set; }
    }
}
