/*
 * Keeps a clock that is set from outside and then advanced every frame by unscaled delta time, so
 * it keeps running even when time scale is zero; until it is first set, Time returns
 * DateTime.UtcNow.
 */
using System;

public class ServerTimeHolder : zfMonoBehaviourSingleton<ServerTimeHolder>
{
    private DateTime time;
    
    private bool initialized = false;

    void Update()
    {
        if (initialized)
        {
            time += TimeSpan.FromSeconds(UnityEngine.Time.unscaledDeltaTime);
        }
    }

    public DateTime Time
    {
        get
        {
            if (initialized)
            {
                return time;
            }
            else 
            {
                return DateTime.UtcNow;
            }
        }
        set
        {
            time = value;
            initialized = true;
        }
    }
}
