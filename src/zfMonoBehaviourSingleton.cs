using UnityEngine;

/// <summary>
/// Base of the scene's single managers: the instance registers itself in Awake and is reached as
/// Instance, _ or instance.
/// </summary>
public class zfMonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }

    public static T _
    {
        get { return Instance; }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }
}
