/*
 * A chain step that enables or disables each listed Behaviour to match enableState, then
 * continues. Disabling a following chain step stops the chain at it, because Exit checks
 * Next.enabled.
 */
using System.Collections.Generic;
using UnityEngine;
namespace People
{
    public class PeopleObject : PeopleBase
    {
        [ArrayEx]
        public List<Behaviour> targets = new List<Behaviour>() { null };
        public bool enableState = false;
        public override void Enter()
        {
            base.Enter();
            foreach (var target in targets)
            {
                target.enabled = enableState;
            }
            Exit();
        }
    }
}
