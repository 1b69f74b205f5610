/*
 * A trigger that starts the chain at the following step when Launch is called from code, from a
 * UnityEvent or from the context menu.
 */
using UnityEngine;
namespace People
{
    public class People_T_Event : PeopleBase
    {

        [ContextMenu("Launch")]
        public void Launch()
        {
            Enter();
            Exit();
        }
    }
}
