/*
 * Payload for DeclarationClient. DeclarationId and IdTake form the route, and Json.NET keeps the
 * underscore names such as Specie_Score as written.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class DeclarationDetailsDto
    {
        public Guid DeclarationId { get; set; }
        public int IdTake { get; set; }
        public string Specie { get; set; }
        public float Specie_Score { get; set; }
        public string Age { get; set; }
        public float Age_Score { get; set; }
        public string Gender { get; set; }
        public float Gender_Score { get; set; }
        public string State { get; set; }
    }
}
