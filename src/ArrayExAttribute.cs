/*
 * Field marker attribute with no data; as a PropertyAttribute it lets a property drawer pick out
 * the fields it marks.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class ArrayExAttribute : PropertyAttribute
{
    public ArrayExAttribute()
    {

    }
}
