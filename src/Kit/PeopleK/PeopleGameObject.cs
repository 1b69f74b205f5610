/*
 * A chain step that sets every listed GameObject active or inactive to match enableState, then
 * continues; the Process and Select variants reuse targets and enableState.
 */
using System.Collections.Generic;
using UnityEngine;

namespace People
{
    public class PeopleGameObject : PeopleBase
    {
        [ArrayEx]
        public List<GameObject> targets = new List<GameObject>() { null };
        public bool enableState = false;
        public override void Enter()
        {
            base.Enter();
            foreach (var target in targets)
            {
                target.SetActive(enableState);
            }
            Exit();
        }
    }
}
