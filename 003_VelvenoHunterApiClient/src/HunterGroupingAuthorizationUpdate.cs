/*
 * Response body that HunterGroupingClient deserializes from both InsertOrUpdate and Delete.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class HunterGroupingAuthorizationUpdate
    {
        public int NumbersOfLine { get; set; }
        public DateTime AuthorizationDate { get; set; }
        public int LastHunterId { get; set; }
    }
}
