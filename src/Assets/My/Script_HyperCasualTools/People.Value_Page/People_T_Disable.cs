/*
 * A trigger that starts the chain at the following step whenever this component is disabled.
 */
using UnityEngine;
namespace People
{
    public class People_T_Disable : PeopleBase
    {

        [ContextMenu("OnDisable")]
        void OnDisable()
        {
            Enter();
            Exit();
        }
    }
}
