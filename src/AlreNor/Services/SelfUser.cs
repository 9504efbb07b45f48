using AlreNor.Libs.JSON;

namespace AlreNor.Services
{
    /// <summary>
    /// The player's profile, kept as the JSON it is given (JSONBasedClass's Init and ToJSON).
    /// </summary>
    public class SelfUser : JSONBasedClass
    {
    }
}
