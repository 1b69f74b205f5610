/*
 * A trigger that starts the chain at the following step on 2D collisions or trigger entries with
 * objects of a given tag. The number of firings can be limited, and the count is shared by both
 * kinds of event.
 */
using UnityEngine;

namespace People
{
    public class People_T_Physics2D : PeopleBase
    {
        private int triggerCountCur = 0;
        public int triggerCountMax = -1;
        public bool CollisionEnter = false;
        [ConditionHideBool(nameof(CollisionEnter), false)]
        public string CollisionTag = "";
        public bool TriggerEnter = false;
        [ConditionHideBool(nameof(TriggerEnter), false)]
        public string TriggerTag = "";
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (false == CollisionEnter)
                return;

            // The tag must match exactly.
            if (collision.gameObject.tag != CollisionTag)
                return;

            if (false == CountCompute())
                return;

            Enter();
            Exit();
        }
        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (false == TriggerEnter)
                return;

            if (collision.tag != TriggerTag)
                return;

            if (false == CountCompute())
                return;

            Enter();
            Exit();
        }

        /// <summary>
        /// 返回是否正常触发
        /// </summary>
        private bool CountCompute()
        {
            // Counts only events that passed the switch and tag checks, and a triggerCountMax of 0
            // or less means no limit. For example, with a max of 2, the first two matches fire and
            // the third and later return false.
            triggerCountCur++;

            if (triggerCountMax > 0)
                if (triggerCountCur > triggerCountMax)
                    return false;

            return true;
        }
    }
}
