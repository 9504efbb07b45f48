/*
 * Lists a GameObject's direct children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Tools.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>The direct children of the object, in order.</summary>
        public static List<GameObject> GetChildren(this GameObject gameObject)
        {
            List<GameObject> children = new List<GameObject>();
            // Only direct children are taken, in sibling order from transform.GetChild;
            // grandchildren are not included, and each call builds a new list.
            for (int i = 0; i < gameObject.transform.childCount; i++) children.Add(gameObject.transform.GetChild(i).gameObject);
            return children;
        }
    }
}
