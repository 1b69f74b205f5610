/*
 * A variant that first narrows targets to selectCount random Behaviours with RandomSelect, then
 * toggles only those.
 */
using UnityEngine;
namespace People
{
    public class PeopleObjectSelect : PeopleObject
    {
        public int selectCount = 1;
        public override void Enter()
        {
            RandomSelect(ref targets, selectCount);
            base.Enter();
        }
    }
}
