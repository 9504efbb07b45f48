using System;
using System.Linq;
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// A link of a promotion: its "url" and the query "parameters" that GetURL appends to it.
    /// </summary>
    public class CrossPromotionLinks
    {
        private readonly string url;
        private readonly JSONObject parameters;

        public CrossPromotionLinks(JSONObject json)
        {
            url = json["url"];
            parameters = json["parameters"].AsObject;
        }

        public string GetURL()
        {
            if (parameters == null || parameters.Count == 0)
            {
                return url;
            }
            string query = string.Join("&", parameters.Keys.Select(key => Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(parameters[key].Value)));
            return url + (url.Contains("?") ? "&" : "?") + query;
        }
    }
}
