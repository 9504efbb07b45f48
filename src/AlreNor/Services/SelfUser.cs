using AlreNor.Libs.JSON;

namespace AlreNor.Services
{
    /// <summary>
    /// The player's profile, kept as the JSON it is given.
    /// </summary>
    public class SelfUser : JSONBasedClass
    {
        public JSONObject Profile { get; private set; } = new JSONObject();

        public override void Init(JSONObject json) => Profile = json ?? new JSONObject();

        public override JSONObject ToJSON() => Profile;
    }
}
