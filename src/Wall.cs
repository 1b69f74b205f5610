/*
 * Holds a normal vector set in the inspector; the component has no behavior.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    public Vector2 normal;
}
