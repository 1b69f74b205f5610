/*
 * After the base Enter, calls Exit immediately with probability passChance, so about half the time
 * at 0.5.
 */
using UnityEngine;

public class PeopleBreaker : People.PeopleBase
{
    [Range(0, 1)]
    public float passChance = 0.5f;
    public override void Enter()
    {
        base.Enter();
        if (Random.Range(0, 1f) < passChance)
        {
            Exit();
        }
    }
}
