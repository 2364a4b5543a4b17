/*
 * Locally stored declaration row: references to species, hunting mode and quota by Guid, plus
 * counters and optional position; LocalDb reads it by inherited Id or by LastUpdate.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class Declaration : SynchroEntity
    {
        public DateTime DeclarationDate { get; set; }
        public Guid SpeciesId { get; set; }
        public Guid HuntingModeId { get; set; }
        public Guid QuotaId { get; set; }
        public int Quantity { get; set; }
        public string DepartmentCode { get; set; }
        /// <summary>
        /// Longitude and Latitude are nullable, so a declaration may be stored without coordinates.
        /// </summary>
        public double? Longitude { get;  set; }
        public double? Latitude { get;  set; }
        public GeolocationResult GeolocationResult { get; set; }
        public bool DPM { get; set; }
        public CollectivePin CollectivePin { get; set; }
        public int TotalCollective { get; set; }
        public int TotalDailyIndividual { get; set; }
        public int TotalWeeklyIndividual { get; set; }
        public int TotalMonthlyIndividual { get; set; }
        public int TotalSeasonalIndividual { get; set; }
        public int SampleCount { get; set; }
        public int SynchronizedSampleCount { get; set; }
        public int Gift { get; set; }
        public string GiftItems { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// LocalDb.GetDeclarations keeps rows whose LastUpdate is at or after the cutoff, so a row
        /// stamped exactly at the cutoff is read again.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        public string Territory { get; set; }
        /// <summary>
        /// Defaults to false when a row or payload leaves it unset.
        /// </summary>
        public bool IsIaSamplingAnalysisActive { get; set; } = false;
    }
}
