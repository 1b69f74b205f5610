/*
 * A chain step that invokes a UnityEvent set up in the inspector, then continues; the context menu
 * entry runs it in the editor.
 */
using UnityEngine;
using UnityEngine.Events;
namespace People
{
    public class PeopleEvent : PeopleBase
    {
        public UnityEvent events;
        [ContextMenu("Enter")]
        public override void Enter()
        {
            base.Enter();
            events.Invoke();
            Exit();
        }
    }
}
