/*
 * A trigger that starts the chain at the following step whenever this component is enabled.
 */
using UnityEngine;
namespace People
{
    public class People_T_Enable : PeopleBase
    {

        [ContextMenu("OnEnable")]
        void OnEnable()
        {
            Enter();
            Exit();
        }
    }
}
