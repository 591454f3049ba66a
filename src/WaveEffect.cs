/*
 * Animates a pool of UI images as short fill pulses timed to the ball's jump. Awake marks every
 * image free with zero fill and publishes the instance. Hit starts a Wave coroutine. After a
 * delay, Wave borrows up to three free images at random, pulses their fill over one second, and
 * then returns them to the free list. Because of this, overlapping waves never share an image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaveEffect : MonoBehaviour
{
    public static WaveEffect instance;
    public Image[] waveImages;
    /// <summary>
    /// Holds indices into waveImages that no running wave is using. Their order does not matter,
    /// because pulls pick at random.
    /// </summary>
    public List<int> inActiveIds = new List<int>();
    // Use this for initialization
    void Awake()
    {
        for(int i = 0; i < waveImages.Length; i++)
        {
            inActiveIds.Add(i);
            waveImages[i].fillAmount = 0;
        }
        instance = this;

    }

    public static void Hit()
    {
        if(instance != null)
        {
            instance.StartCoroutine(instance.Wave());
        }
    }

    public void ChangeSprite(Sprite spr)
    {
        for (int i = 0; i < waveImages.Length; i++)
        {
            waveImages[i].sprite = spr;
        }
    }

    public IEnumerator Wave()
    {
        // Both the jump time and the 0.08 offset are divided by the ball's time scale, so the
        // pulse starts 0.08 scaled seconds before the jump time ends.
        float jumpTime = Spawner.s.GetCurrentJumpTime(false) / Ball.b.timeScale;
        float delay = jumpTime - 0.08f / Ball.b.timeScale;
        yield return new WaitForSeconds(delay);
        float time = 1f;
        var item1 = PullItem();
        var item2 = PullItem();
        var item3 = PullItem();

        // Peak fill scales inversely with jump time and is randomised to 50–100% for each image.
        // For example, a jump time of 0.5 gives multiply 0.7, so peaks fall between 0.35 and 0.7.
        float multiply = .35f / jumpTime;
        float max = multiply * Random.Range(50f, 100f) / 100;
        float max2 = multiply * Random.Range(50f, 100f) / 100;
        float max3 = multiply * Random.Range(50f, 100f) / 100;

        float current = time;
        while (current > 0)
        {
            current -= Time.deltaTime;
            // Triangle curve over the one-second run: 0 at the start, 1 at the halfway point, and
            // back to 0 at the end.
            float fill = 1 - Mathf.Abs(1 - current / time * 2);
            if (item1.Value != null)
            {
                item1.Value.fillAmount = fill * max;
            }
            if (item2.Value != null)
            {
                item2.Value.fillAmount = fill * max2;
            }
            if (item3.Value != null)
            {
                item3.Value.fillAmount = fill * max3;
            }
            yield return null;
        }
        PushItem(item1);
        PushItem(item2);
        PushItem(item3);
    }

    /// <summary>
    /// When no image is free, it returns a null image with key 0. Callers skip null values, and
    /// PushItem does not add them back to the list.
    /// </summary>
    KeyValuePair<int, Image> PullItem()
    {
        int id = 0;
        Image img = null;
        if (inActiveIds.Count > 0)
        {
            id = inActiveIds[Random.Range(0, inActiveIds.Count)];
            img = waveImages[id];
            inActiveIds.Remove(id);
        }

        return new KeyValuePair<int, Image>(id, img);
    }

    void PushItem(KeyValuePair<int, Image> item)
    {
        if (item.Value != null) inActiveIds.Add(item.Key);
    }
}
