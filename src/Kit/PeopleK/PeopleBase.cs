/*
 * The base for components that form a chain on one GameObject. In Awake, each enabled component
 * links to the next enabled one in component order. Enter performs a step, and Exit hands control
 * to the linked component's Enter. Steps call Exit when their work ends, either directly or at the
 * end of a coroutine, so the chain runs in inspector order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace People
{
    public abstract class PeopleBase : MonoBehaviour
    {
        PeopleBase Next;
        protected void Awake()
        {
            //一定要等awake执行完毕，获取的脚本才真正启用，用start不行
            var enables = GetComponents<PeopleBase>().Where(q => q.enabled).ToArray();
            // Only components enabled during Awake count, so one disabled then is left out of the
            // links, and the last enabled component gets no Next.
            for (int i = 0; i < enables.Length; i++)
            {
                if (enables[i] == this)
                {
                    if (i + 1 >= enables.Length)
                        break;
                    Next = enables[i + 1];
                    return;
                }
            }
        }

        void Start()
        {
        }

        public virtual void Enter()
        {
        }
        protected virtual void Exit()
        {
            // Next.enabled is read at call time, so disabling a later step (for example with
            // PeopleObject) halts the chain there instead of skipping over it.
            if (Next != null && Next.enabled)
                Next.Enter();
        }

        /// <summary>
        /// Picks selectCount distinct items at random by moving them out of tar, then replaces the
        /// caller's list with the picks; five items with selectCount 2 leave tar holding two of
        /// them. selectCount must not exceed tar.Count. Callers pass a field, so later calls choose
        /// only from the earlier pick.
        /// </summary>
        protected void RandomSelect<T>(ref List<T> tar, int selectCount)
        {
            List<T> newTar = new List<T>();
            for (int i = 0; i < selectCount; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, tar.Count);
                newTar.Add(tar[randomIndex]);
                tar.RemoveAt(randomIndex);
            }
            tar = newTar;
        }
    }
}
