/*
 * One weighted entry of a chest drop table: the category it draws from, how many units it gives
 * and its weight. These are read from and written to the "category_id", "quantity" and
 * "probability" keys.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;

namespace AlreNor.Services.MetaGame.Chest
{
    public class Probability : JSONBasedClass
    {
        public string CategoryId { get; private set; }
        public int Quantity { get; private set; }
        public int ItemProbability { get; private set; }

        public override void Init(JSONObject json)
        {
            CategoryId = json["category_id"];
            Quantity = json["quantity"];
            ItemProbability = json["probability"];
        }

        public override JSONObject ToJSON()
        {
            JSONObject probability = new JSONObject();
            probability.Add("category_id", CategoryId);
            probability.Add("quantity", Quantity);
            probability.Add("probability", ItemProbability);
            return probability;
        }
    }
}
