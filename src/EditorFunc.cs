/*
 * Holds sample fields for the inspector, two of them tagged with ExampleAttribute, and has no
 * behavior.
 */
using UnityEngine;

public class EditorFunc : MonoBehaviour
{
    public ExampleProp propCustom;
    [Example("TryUse[ExampleAttribute1]")]
    public int exampleValue = 2;
    [Example("TryUse[ExampleAttribute2]")]
    public int exampleValue2 = 2;
    public int[] rList;
}
