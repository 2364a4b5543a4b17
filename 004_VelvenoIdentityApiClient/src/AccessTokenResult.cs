/*
 * Holds the JSON reply from the token endpoint. Tokens and lifetime map from snake_case keys, and
 * the other properties bind by their own names, so an error reply fills Error on this same type.
 */
using Newtonsoft.Json;

namespace Velveno.Identity.Api.Client
{
    public class AccessTokenResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Kept as a long, the number read straight from expires_in.
        /// </summary>
        [JsonProperty("expires_in")]
        public long AccessTokenExpiresIn { get; set; }

        public string Error { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Phone { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        public string IntervalBetweenTwoConnections { get; set; }
    }
}
