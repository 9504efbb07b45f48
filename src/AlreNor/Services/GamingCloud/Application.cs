/*
 * Reads an application's name, slug, icon url and module configuration from JSON and writes the
 * same four fields back, and gives a promise of the running application through the DataLoader.
 */
using AlreNor.Libs.JSON;
using RSG;

namespace AlreNor.Services.GamingCloud
{
    /// <summary>An application of the organization, with the configuration of its modules.</summary>
    public class Application : JSONBasedClass
    {
        /// <summary>
        /// Name and Slug are private; they are read only so that ToJSON can write them back.
        /// </summary>
        private string Name { get; set; }
        private string Slug { get; set; }
        public string IconURL { get; private set; }
        public JSONObject ModulesConfig { get; private set; }

        public override void Init(JSONObject json)
        {
            Name = json["name"];
            Slug = json["slug"];
            IconURL = json["icon_url"];
            // A missing modules_config gives an empty object, so ModulesConfig is never null after
            // Init.
            ModulesConfig = json["modules_config"].AsObject ?? new JSONObject();
        }

        public override JSONObject ToJSON()
        {
            return new JSONObject {{"name", Name}, {"slug", Slug}, {"icon_url", IconURL}, {"modules_config", ModulesConfig}};
        }
    }

    public static class ApplicationController
    {
        /// <summary>The running application: application.json in StreamingAssets (cached), else the server's.</summary>
        public static IPromise<Application> GetSelectedApplication()
        {
            return DevTools.DataLoader.GetOne<Application>("/public/application/get", "application",
                cacheKey: "SELECTED_APPLICATION", pathInStreamingAssets: "application.json");
        }
    }
}
