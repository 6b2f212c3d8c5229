// Stands in for the UniRate plugin (the "rate this app" prompt that opens the store page): the
// prompt is only logged and counted, as there is no store here.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    private static UniRate instance;

    public static UniRate Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("UniRate").AddComponent<UniRate>();
            return instance;
        }
    }

    public int PromptsShown { get; private set; }

    public void RateIfNetworkAvailable()
    {
        PromptsShown++;
        Debug.Log("UniRate: rate prompt shown");
    }
}
