using UnityEngine;

public class FrontObject : MonoBehaviour {

	void OnEnable () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Copies world position only; rotation and scale are left alone.
        transform.position = transform.parent.position;
	}
}
