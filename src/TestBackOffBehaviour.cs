/*
 * Exercises an exponential back-off at start. The action logs the time and the try count. It
 * reports failure for the first ten tries and success on the eleventh.
 */
using System;
using AlreNor.Tools.Class;
using UnityEngine;

public class TestBackOffBehaviour : MonoBehaviour
{
    private ExponentialBackOff backOff;
    private int nbTries;

    void Start()
    {
        backOff = new ExponentialBackOff(ActionToTest, 0.5f, 1.5f);
        backOff.Start();
    }

    private void ActionToTest()
    {
        Debug.Log("Time : " + DateTime.Now);
        nbTries++;
        Debug.Log("Check : " + nbTries);
        if (nbTries > 10)
        {
            backOff.Succeded();
        }
        else
        {
            backOff.Failed();
        }
    }
}
