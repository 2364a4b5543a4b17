/*
 * Holds, for one take in a declaration, the species and the model's age and gender estimates with
 * confidence scores beside the hunter's own evaluation.
 */
namespace Velveno.Hunter.Viewmodels;

public class DeclarationIaDetailsViewModel
{
    public Guid DeclarationId { get; set; }
    public int IdTake { get; set; }
    public string? Specie { get; set; }
    public string? AgeIa { get; set; }
    public string? AgeHunterEvaluation { get; set; }
    public float AgeConfidenceScore { get; set; }
    public string? GenderIa { get; set; }
    public string? GenderHunterEvaluation { get; set; }
    public float GenderConfidenceScore { get; set; }
    public string? State { get; set; }
}
