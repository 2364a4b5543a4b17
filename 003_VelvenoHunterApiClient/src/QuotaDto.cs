/*
 * Quota payload that QuotaClient sends as a list element; the nullable limits serialize as JSON
 * null when unset.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class QuotaDto
    {
        public int? MaxCollective { get; set; }
        public int? Level1Collective { get; set; }
        public int? Level2Collective { get; set; }
        public int? MaxPmaSeasonal { get; set; }
        public bool IsTerritoryAvailable { get; set; }
        public int? MaxDailyIndividual { get; set; }
        public int? MaxMonthlyIndividual { get; set; }
        public int? MaxWeeklyIndividual { get; set; }
        public int? MaxSeasonalIndividual { get; set; }
        public DateTime EndDate { get; set; }
        public bool CanHunting { get; set; }
        public int SampleRate { get; set; }
        /// <summary>
        /// QuotaReference is nullable, so a quota may be sent without one.
        /// </summary>
        public int? QuotaReference { get; set; }
        /// <summary>
        /// Stays false in the payload unless set.
        /// </summary>
        public bool IsIaSamplingAnalysisActive { get; set; } = false;
    }
}
