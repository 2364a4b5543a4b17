/*
 * Synchronized hunting mode with a name, a display flag and an update timestamp.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class HuntingMode : SynchroEntity
    {
        public string Name { get; set; }

        public bool ShouldHideHuntingModeIfOnlyAvailable { get; set; }

        public DateTime UpdatedDate { get; set; }
    }
}
