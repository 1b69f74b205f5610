/*
 * On first access, creates a MultiControlSet wired to this GameObject's SetActive.
 */
using UnityEngine;

namespace GameD
{
    public class MuteControlActiveState : MonoBehaviour
    {
        MultiControlSet<object> _control;

        public MultiControlSet<object> control => _control ??= new MultiControlSet<object>(true, gameObject.SetActive);
    }
}
