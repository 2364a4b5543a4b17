/*
 * Locally stored analysis result for one take of a declaration, pairing each trait's IA value,
 * hunter evaluation and confidence score.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class DeclarationDetails : SynchroEntity
    {
        public Guid DeclarationId { get; set; }
        public int IdTake { get; set; }
        public string State { get; set; }
        public string SpecieIa { get; set; }
        public string SpecieHunterEvaluation { get; set; }
        public float SpecieConfidenceScore { get; set; }
        public string AgeIa { get; set; }
        public string AgeHunterEvaluation { get; set; }
        public float AgeConfidenceScore { get; set; }
        public string GenderIa { get; set; }
        public string GenderHunterEvaluation { get; set; }
        public float GenderConfidenceScore { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// LocalDb.GetDeclarationDetails(DateTime) filters on this with an inclusive cutoff; the
        /// Guid overload matches the inherited Id.
        /// </summary>
        public DateTime UpdatedDate { get; set; }
    }
}
