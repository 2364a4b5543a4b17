/*
 * Payload pairing a grouping reference and department with its hunting modes, serialized as a JSON
 * array.
 */
using System.Collections.Generic;

namespace Velveno.Hunter.Api.Client
{
    public class HuntingModeGroupingDto
    {
        public int ReferenceId { get; set; }

        public string DepartmentCode { get; set; }

        public List<HuntingModeDto> HuntingModes { get; set; }
    }
}
