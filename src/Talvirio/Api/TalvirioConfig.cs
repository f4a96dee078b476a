using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Talvirio.Api
{
    public class TalvirioConfig
    {
        // Request bodies go out in camelCase without their null fields; answers are read whatever the case.
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        // The other games of the network under the ids their data is kept by on the server.
        public static readonly Dictionary<string, string> GameToNetworkCodes = new Dictionary<string, string>
        {
            { "sss", "slots-slots-slots" }
        };

        public TalvirioConfig(string serverBaseUrl, string appId, float defaultTimeout, int maxRetriesPerRequest, int retryTimeCap, int maxRequestsPerFrame)
        {
            ServerBaseUrl = serverBaseUrl;
            AppId = appId;
            DefaultTimeout = defaultTimeout;
            MaxRetriesPerRequest = maxRetriesPerRequest;
            RetryTimeCap = retryTimeCap;
            MaxRequestsPerFrame = maxRequestsPerFrame;
        }

        public string ServerBaseUrl { get; private set; }
        public string AppId { get; private set; }
        public float DefaultTimeout { get; private set; }
        public int MaxRetriesPerRequest { get; private set; }
        public int RetryTimeCap { get; private set; }
        public int MaxRequestsPerFrame { get; private set; }
    }
}
