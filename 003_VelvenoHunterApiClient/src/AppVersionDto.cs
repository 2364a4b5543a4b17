/*
 * JSON payload posted by AppVersionClient, with the same fields as AppVersion but without its base
 * type.
 */
using System;

namespace Velveno.Hunter.Api.Client
{
    public class AppVersionDto
    {
        public int Build { get; set; }
        public bool IsMandatory { get; set; }
        public string Message { get; set; }
        public DateTime PublishingDate { get; set; }
    }
}
