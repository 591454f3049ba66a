/*
 * Holds the ball's time scale and exposes the ball through a static field that Awake sets.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public static Ball b;
    public float timeScale = 1;

    void Awake()
    {
        b = this;
    }
}
