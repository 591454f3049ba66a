/*
 * Holds the game-over panel's UnlockBall child, which Scene.Build wires.
 */
using UnityEngine;

public class GameCompletedUI : MonoBehaviour
{
    public GameObject unlockBall;
}
