using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.HubApps
{
    /// <summary>
    /// One application of the organisation, as the hub lists it: name, slug, icon and store link.
    /// </summary>
    public class HubApp : JSONBasedClass
    {
        public string Name { get; private set; }
        public string Slug { get; private set; }
        public string IconURL { get; private set; }
        public string StoreURL { get; private set; }

        public override void Init(JSONObject json)
        {
            base.Init(json);
            Name = json["name"];
            Slug = json["slug"];
            IconURL = json["icon_url"];
            StoreURL = json["store_url"];
        }
    }
}
