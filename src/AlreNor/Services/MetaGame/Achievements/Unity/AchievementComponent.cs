/*
 * Base for a Unity component that shows one Achievement; subclasses can override Init to refresh
 * their display.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AlreNor.Services.MetaGame.Achievements.Model;

namespace AlreNor.Services.MetaGame.Achievements.Unity
{
    public abstract class AchievementComponent : MonoBehaviour
    {
        public AchievementComponent(Achievement achievement) => Init(achievement);
        
        public Achievement Achievement { get; private set; }
        
        /// <summary>
        /// AchievementsContainerComponent calls this on each instantiated prefab, so overrides
        /// should still store the achievement.
        /// </summary>
        public virtual void Init(Achievement achievement) => Achievement = achievement;
    }
}
