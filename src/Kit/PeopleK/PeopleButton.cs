/*
 * A chain step that invokes the Button's onClick listeners directly, regardless of whether the
 * button is interactable, then continues the chain.
 */
using UnityEngine;
using UnityEngine.UI;
namespace People
{
    public class PeopleButton : PeopleBase
    {
        public Button button;
        public override void Enter()
        {
            base.Enter();
            button.onClick.Invoke();
            Exit();
        }
    }
}
