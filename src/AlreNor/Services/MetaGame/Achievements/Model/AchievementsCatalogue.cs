using System.Collections.Generic;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// Every achievement by id.
    /// </summary>
    public class AchievementsCatalogue
    {
        public Dictionary<string, Achievement> Achievements { get; } = new Dictionary<string, Achievement>();
    }
}
