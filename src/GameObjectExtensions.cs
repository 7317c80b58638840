using UnityEngine;

/// <summary>
/// Helpers that the views call on a GameObject as if they were its own.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// The object's component of type T, added first when it has none.
    /// </summary>
    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }
}
