/*
 * Shows one, two or three star objects under a given parent and, when eaten, hides the visible
 * stars and plays a particle effect at each. Eat reports to the game controller whatever count
 * SetStars last stored, which is 0 before any call. IsActive and Deactive only read or clear star
 * visibility.
 */
using UnityEngine;

public class StarManager : MonoBehaviour
{
    public GameObject[] stars;
    public ParticleSystem[] effects;
    int count;

    void Start()
    {
    }

    /// <summary>
    /// Any count other than 1 or 2, including 0 or above 3, uses the three-star layout. Passing
    /// false to SetParent keeps the stars' local offsets relative to pos.
    /// </summary>
    public void SetStars(int count, Transform pos)
    {
        gameObject.SetActive(true);
        transform.SetParent(pos, false);
        this.count = count;
        if (count == 1)
        {
            stars[0].SetActive(false);
            stars[1].SetActive(true);
            stars[2].SetActive(false);
        }
        else if (count == 2)
        {
            // Two stars use the outer slots one unit to either side, and the middle slot stays
            // hidden.
            stars[0].SetActive(true);
            stars[1].SetActive(false);
            stars[2].SetActive(true);
            stars[0].transform.localPosition = Vector3.left;
            stars[2].transform.localPosition = Vector3.right;
        }
        else
        {
            stars[0].SetActive(true);
            stars[1].SetActive(true);
            stars[2].SetActive(true);
            stars[0].transform.localPosition = Vector3.left * 1.8f;
            stars[2].transform.localPosition = Vector3.right * 1.8f;
        }
    }

    public bool IsActive()
    {
        return stars[0].activeSelf || stars[1].activeSelf || stars[2].activeSelf;
    }

    /// <summary>
    /// The middle effect keeps its own position. The outer effects are moved onto their star's
    /// offset so they match the 1-unit or 1.8-unit layout.
    /// </summary>
    public void Eat()
    {
        GameController.controller.stars = count;
        if (stars[0].activeSelf)
        {
            stars[0].SetActive(false);
            effects[0].gameObject.SetActive(true);
            effects[0].Play();
            effects[0].transform.localPosition = stars[0].transform.localPosition;
        }
        if (stars[1].activeSelf)
        {
            stars[1].SetActive(false);
            effects[1].gameObject.SetActive(true);
            effects[1].Play();
        }
        if (stars[2].activeSelf)
        {
            stars[2].SetActive(false);
            effects[2].gameObject.SetActive(true);
            effects[2].Play();
            effects[2].transform.localPosition = stars[2].transform.localPosition;
        }
    }

    public void Deactive()
    {
        stars[0].SetActive(false);
        stars[1].SetActive(false);
        stars[2].SetActive(false);
    }
}
