/*
 * Rotates every registered RotatingObject around z each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class RotatingObjectsManager : MonoBehaviour
{
    public static readonly List<RotatingObject> RotatingObjects = new List<RotatingObject>();

    private void Update()
    {
        RotatingObjects.ForEach(rotObj =>
        {
            // This is Speed times 24 degrees per second, so a Speed of 0.5 gives 12 degrees per
            // second.
            rotObj.transform.Rotate(0, 0, rotObj.Speed * Time.deltaTime * 24f);
        });
    }
}
