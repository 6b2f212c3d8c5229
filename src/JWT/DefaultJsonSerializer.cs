/*
 * Implements IJsonSerializer by passing objects and strings straight to Unity's JsonUtility in
 * both directions.
 */
namespace JWT
{
    using UnityEngine;

    public class DefaultJsonSerializer : IJsonSerializer
    {
        #region Public Methods
        public string Serialize(object obj)
        {
            return JsonUtility.ToJson(obj);
        }
        public T Deserialize<T>(string json)
        {
            return JsonUtility.FromJson<T>(json);
        }
        #endregion

    }
}
