/*
 * A variant that first narrows targets to selectCount random entries with RandomSelect, then
 * switches only those.
 */
namespace People
{
    public class PeopleGameObjectSelect : PeopleGameObject
    {
        public int selectCount = 1;
        public override void Enter()
        {
            RandomSelect(ref targets, selectCount);
            base.Enter();
        }
    }
}
