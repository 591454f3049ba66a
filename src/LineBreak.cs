/*
 * Marks a line that, when an object named Ball touches its trigger or StartHide is called, plays
 * the checkpoint sound once and slides away before deactivating. OnEnable clears the isHiding
 * guard so a re-enabled marker can fire again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineBreak : MonoBehaviour {

    public TextMesh text;
    private Vector3 originalPosition;
	// Use this for initialization
	void Start () {
        originalPosition = transform.localPosition;
        GetComponent<Renderer>().sortingLayerName = "Front";
    }

    private void OnEnable()
    {
        isHiding = false;
    }

    bool isHiding = false;
    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.name == "Ball" && !isHiding)
        {
            StartCoroutine(Hide());
            SoundManager.instance.PlayCheckPoint();
            isHiding = true;
        }
        
    }

    public void SetText(string str)
    {
        text.text = str;
    }

    public void StartHide()
    {
        if(!isHiding)
        {
            StartCoroutine(Hide());
            SoundManager.instance.PlayCheckPoint();
            isHiding = true;
        }
    }

    IEnumerator Hide(float time = 0.5f)
    {
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            // At 20 units per second, the default 0.5 seconds moves it roughly 10 units toward
            // negative world z.
            transform.position += Vector3.back * Time.deltaTime * 20;
            yield return null;
        }

        // Restoring the local position saved in Start lets the marker reappear in place when
        // reactivated.
        transform.localPosition = originalPosition;
        gameObject.SetActive(false);
    }
}
