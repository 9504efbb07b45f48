using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    /// <summary>
    /// A spawnable pattern; it spans Height world units above its position, and the random law
    /// may pick it once the score reaches MinScore.
    /// </summary>
    public class PatternController : MonoBehaviour
    {
        public float Height;
        public int MinScore;
    }
}
