using UnityEngine;

/// <summary>
/// The analytics service is not here: each event is logged.
/// </summary>
public class AnalyticHelper : MonoBehaviour
{
    public static AnalyticHelper instance;
    LOCATION_NAME? currentLocation;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Logs a change of screen; force logs it again when the screen is the same.
    /// </summary>
    public void SetCurrentLocation(LOCATION_NAME location, bool force = false)
    {
        if (force || currentLocation != location)
        {
            currentLocation = location;
            Debug.Log("Analytics location: " + location);
        }
    }

    public static void FireEvent(FIRE_EVENT fireEvent)
    {
        FireString(fireEvent.ToString());
    }

    public static void FireString(string fireEvent)
    {
        Debug.Log("Analytics event: " + fireEvent);
    }
}
