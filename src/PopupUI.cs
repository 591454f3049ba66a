using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popups.
/// </summary>
public class PopupUI : MonoBehaviour
{
    public float animateTime = 0.3f;

    /// <summary>
    /// Shrinks the popup away over animateTime, then destroys it.
    /// </summary>
    public void Close()
    {
        StartCoroutine(IEClose());
    }

    IEnumerator IEClose()
    {
        for (float time = 0; time < animateTime; time += Time.deltaTime)
        {
            transform.localScale = Vector3.one * (1 - time / animateTime);
            yield return null;
        }
        Destroy(gameObject);
    }
}
