/*
 * A chain step that applies a list of Play, PlayByName and Stop operations to each assigned legacy
 * Animation component. It continues the chain at once, without waiting for any clip to finish.
 */
using UnityEngine;

namespace People
{
    public class PeopleAnimation : PeopleBase
    {
        /// <summary>
        /// Every slot must be assigned; the default one-element array holds null until it is set in
        /// the inspector.
        /// </summary>
        [ArrayEx]
        public Animation[] animations = new Animation[1];
        [System.Serializable]
        public class OperStr
        {
            public Oper oper;
            public string PlayByName;
        }
        public enum Oper { Play, PlayByName, Stop }
        public OperStr[] opers;
        public override void Enter()
        {
            base.Enter();
            foreach (var ani in animations)
            {
                foreach (var item in opers)
                {
                    // Operations run in list order on the same component, so Play followed by Stop
                    // leaves it stopped. All operations run on one Animation before the next
                    // Animation is handled.
                    switch (item.oper)
                    {
                        case Oper.Play:
                            ani.Play();
                            break;
                        case Oper.PlayByName:
                            ani.Play(item.PlayByName);
                            break;
                        case Oper.Stop:
                            ani.Stop();
                            break;
                        default:
                            break;
                    }
                }
            }
            Exit();
        }
    }
}
