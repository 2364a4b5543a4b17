/*
 * Holds two synchronization timestamps as plain settable properties with no behaviour.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class BeginSynchro
    {
        public DateTime LastSynchro { get; set; }
        public DateTime BeginSynchroDate { get; set; }
    }
}
