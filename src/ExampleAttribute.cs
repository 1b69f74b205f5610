/*
 * Property attribute that holds one info string and may appear once on a field, property, class or
 * struct. It stores the string and does nothing else.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Class | System.AttributeTargets.Struct, Inherited = true, AllowMultiple = false)]
public class ExampleAttribute : PropertyAttribute
{
    public string info;
    public ExampleAttribute(string input)
    {
        info = input;
    }
}
