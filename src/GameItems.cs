/*
 * Gives other scripts shared access to scene effects and objects through one static instance.
 */
using UnityEngine;

public class GameItems : MonoBehaviour {
    public StarManager starManager;
    public ParticleSystem trailParticleSystem;
    public ParticleSystem brokenEffect;
    public ParticleSystem brustEffect;
    public ParticleSystem burnedEffect;
    public GameObject shadowBall;
    public GameObject diamond;

    public static GameItems instance;
    void Awake() {
        // The last GameItems to wake overwrites any earlier one.
        instance = this;
    }
}
