using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Framework.Services.AnalyticsService
{
    /// <summary>
    /// Starts the analytics SDK with the application's and the user's identity, and forwards the
    /// game's events to it. The user service must be in Locator before Start.
    /// </summary>
    internal class AnalyticsProvider : Provider, Analytics
    {
        private const string ENDPOINT_VARIABLE = "ANALYTICS_ENDPOINT";

        public void Start()
        {
            GAConfig config = new GAConfig()
                .SetApplicationId(Application.identifier)
                .SetApplicationVersion(Application.version)
                .SetUserId(Locator.GetUser().GetUserID())
                .SetIDFA(Locator.GetUser().GetIDFA())
                .SetMode(GAConfig.PROD);

            string endpoint = Environment.GetEnvironmentVariable(ENDPOINT_VARIABLE);
            if (!string.IsNullOrEmpty(endpoint))
            {
                config.AnalyticsEndpoint = endpoint;
            }

            GA.Init(config);
        }

        public void Destroy()
        {
        }

        public void TrackEvent(string eventType, Dictionary<string, string> parameters)
        {
            GA.TrackEvent(eventType, parameters);
        }
    }
}
