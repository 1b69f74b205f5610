/*
 * A chain step that sends a TJGsa event whose id is evName, then passes control to the next step.
 */
using UnityEngine;

namespace People
{
    public class PeopleAnalysis : PeopleBase
    {
        public string evName;
        public override void Enter()
        {
            base.Enter();
            TJGsa.Event(new TJGsa.Param() { id = evName });
            Exit();
        }
    }
}
