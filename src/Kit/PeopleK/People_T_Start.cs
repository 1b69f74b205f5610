/*
 * A trigger that starts the chain at the following step once, in Start.
 */
using UnityEngine;

namespace People
{
    public class People_T_Start : PeopleBase
    {
        [ContextMenu("Start")]
        void Start()
        {
            Enter();
            Exit();
        }
    }
}
