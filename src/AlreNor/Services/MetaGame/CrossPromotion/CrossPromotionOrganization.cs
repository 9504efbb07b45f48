/*
 * Holds the name and slug of a promoting organization, read from and written to the "name" and
 * "slug" keys. The one-argument constructor fills them at once through Init.
 */
using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionOrganization : JSONBasedClass
    {
        public CrossPromotionOrganization() { }
        public CrossPromotionOrganization(JSONObject json)
        {
            Init(json);
        }

        public string Name { get; private set; }
        public string Slug { get; private set; }

        public override void Init(JSONObject json)
        {
            Name = json["name"].AsString;
            Slug = json["slug"].AsString;
        }

        public override JSONObject ToJSON()
        {
            JSONObject json = new JSONObject();
            json.Add("name", Name);
            json.Add("slug", Slug);
            return json;
        }
    }
}
