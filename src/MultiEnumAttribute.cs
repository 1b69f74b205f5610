using UnityEngine;

/// <summary>
/// Marker for fields. It carries no data.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true)]
public class MultiEnumAttribute : PropertyAttribute
{
    public MultiEnumAttribute()
    {

    }
}
