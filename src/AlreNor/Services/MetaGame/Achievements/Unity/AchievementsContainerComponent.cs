/*
 * Fills a container with one prefab instance per achievement. Existing children are destroyed
 * first; the catalogue is then fetched through the subclass's GetAchievements. When that promise
 * resolves, each instance gets its achievement through the AchievementComponent on the prefab.
 */
using System;
using UnityEngine;
using AlreNor.Tools.Extensions;
using RSG;
using AlreNor.Services.MetaGame.Achievements.Model;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.Achievements.Unity
{
    public abstract class AchievementsContainerComponent : MonoBehaviour
    {
        public GameObject AchievementsContainer;
        public GameObject AchievementPrefab;

        protected abstract IPromise<AchievementsCatalogue> GetAchievements();

        public void Init()
        {
            // This check runs before anything is cleared, so a missing prefab leaves the container
            // untouched.
            if (AchievementPrefab == null)
            {
                throw new Exception("Achievements Prefab was not defined");
            }
            
            var children = AchievementsContainer.GetChildren();
            foreach (var child in children)
            {
                Destroy(child);
            }

            // Instances are created only once the promise resolves. They are added in the order
            // the catalogue dictionary enumerates its values.
            GetAchievements().Then(catalogue =>
            {
                foreach (var achievement in catalogue.Achievements.Values)
                {
                    InitProduct(achievement);
                }
            });
        }

        protected virtual void InitProduct(Achievement achievement)
        {
            var achievementPrefab = Instantiate(AchievementPrefab, AchievementsContainer.transform);
            var c = achievementPrefab.GetComponent<AchievementComponent>();
            // Each instantiated prefab must carry an AchievementComponent on its root object.
            if (c == null)
            {
                throw new Exception("The Achievement Prefab does not have a AchievementComponent script attached");
            }
            c.Init(achievement);
        }
    }
}
