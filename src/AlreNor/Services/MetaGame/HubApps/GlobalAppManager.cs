using System.Collections.Generic;
using AlreNor.Services.DevTools;
using RSG;

namespace AlreNor.Services.MetaGame.HubApps
{
    /// <summary>
    /// The organisation's applications, fetched from the server each call.
    /// </summary>
    public static class GlobalAppManager
    {
        /// <summary>
        /// Resolves every application of the organisation except the one with the given slug.
        /// </summary>
        public static IPromise<List<HubApp>> GetOtherApps(string slug)
        {
            return DataLoader.GetList<HubApp>("/public/organization/applications", "applications")
                .Then(apps => apps.FindAll(app => app.Slug != slug));
        }
    }
}
