/*
 * Property attribute storing a single info string for a drawer to read.
 */
using UnityEngine;

public class SingleLineHeaderAttribute : PropertyAttribute
{
    public string info;
    public SingleLineHeaderAttribute(string info)
    {
        this.info = info;
    }
}
