using UnityEngine;

namespace AlreNor.Template
{
    /// <summary>
    /// Base of a game's main controller.
    /// </summary>
    public class GameController : MonoBehaviour
    {
    }
}
