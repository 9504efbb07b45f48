/*
 * Holds an organization's name, slug, icon URL and application list, read from and written to JSON
 * with the same keys, so ToJSON output can be passed back into Init.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.GamingCloud
{
    public class Organization : JSONBasedClass
    {
        public string Name
        {
            get;
            private set;
        }
        public string Slug
        {
            get;
            private set;
        }
        public string IconURL
        {
            get;
            private set;
        }
        public List<Application> Applications
        {
            get;
            private set;
        }
        public override void Init(JSONObject json)
        {
            if (json == null)
            {
                json = new JSONObject();
            }
            // A missing applications entry is replaced by an empty array on the passed object
            // itself, so the list conversion below has an array to work on.
            if (json["applications"] == null)
            {
                json["applications"] = new JSONArray();
            }
            Name = json["name"];
            Slug = json["slug"];
            IconURL = json["icon_url"];
            Applications = json["applications"].AsArray.ConvertIntoList<Application>();
        }
        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("name", Name);
            json.Add("slug", Slug);
            json.Add("icon_url", IconURL);
            json.Add("applications", Applications.ConvertIntoJSONArray());
            return json;
        }
        /// <summary>
        /// The slug serves as this object's page index.
        /// </summary>
        public override string GetPageIndex(string pageIndexKey = "")
        {
            return Slug;
        }
    }
}
