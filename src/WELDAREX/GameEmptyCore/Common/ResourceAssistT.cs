/*
 * Loads a ScriptableObject from Resources at a path equal to its type name.
 */
using UnityEngine;

public static class ResourceAssistT
{
    public static T LoadScirptableOnTResource<T>() where T : ScriptableObject
    {
        return Resources.Load<T>(typeof(T).Name);
    }
}
