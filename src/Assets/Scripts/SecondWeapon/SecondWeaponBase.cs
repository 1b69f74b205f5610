/*
 * Base for second weapons mounted on the player. ActiveWeapon and DisActiveWeapon set an
 * activation flag, stop every running coroutine and then start the matching process, so activation
 * and deactivation never overlap. Each frame, Update combines that flag with the player being in
 * Game mode and holding a press. It calls OnStateEnable or OnStateDisable only when that combined
 * state changes. SecondWeaponLRAniBase keeps an Animator disabled until activation, then runs it
 * at fireSpeed and pauses it whenever the combined state turns off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public abstract class SecondWeaponBase : MonoBehaviour
{
    /// <summary>
    /// activeState is the activation flag; StateOn is the last combined state that Update reported.
    /// </summary>
    bool activeState, StateOn;
    public float[] paraA;
    public float[] paraB;
    public void ActiveWeapon()
    {
       
        activeState = true;
        StopAllCoroutines();
        StartCoroutine(WeaponActiveProcess());
    }

   
    public void DisActiveWeapon()
    {
        activeState = false;
        StopAllCoroutines();
        StartCoroutine(WeaponDisActiveProcess());
    }
    public virtual IEnumerator WeaponActiveProcess()
    {
        yield break;
    }
    public virtual IEnumerator WeaponDisActiveProcess()
    {
        yield break;
    }

    protected virtual void Update()
    {
        bool newState = activeState && SingleMono<Player>.Instance.activeState == Player.ActiveState.Game && SingleMono<Player>.Instance.keyDown;
        if (newState != StateOn)
        {
            StateOn = newState;
            if (StateOn)
            {
                OnStateEnable();
            }
            else
            {
                OnStateDisable();
            }
        }
    }

    protected virtual void OnStateEnable()
    {

    }
    protected virtual void OnStateDisable()
    {

    }
}


public abstract class SecondWeaponLRAniBase : SecondWeaponBase
{
    public GameObject bulletPrefab;
    public Transform firePointsL;
    public Transform firePointsR;

    public abstract float fireSpeed { get; }

    void Start()
    {
        GetComponent<Animator>().enabled = false;
    }
    public override IEnumerator WeaponActiveProcess()
    {
        yield return StartCoroutine(base.WeaponActiveProcess());

        GetComponent<Animator>().enabled = true;
        // Animator speed scales with fireSpeed: a value of 2 plays the animation at double speed.
        GetComponent<Animator>().speed = fireSpeed;
        yield return null;
    }

    public override IEnumerator WeaponDisActiveProcess()
    {
        yield return StartCoroutine(base.WeaponDisActiveProcess());

        // Rebind returns the Animator to its default state, so the next activation starts from the
        // beginning.
        GetComponent<Animator>().Rebind();
        GetComponent<Animator>().enabled = false;
    }
    public abstract void LFire();
    public abstract void RFire();

    protected override void OnStateDisable()
    {
        base.OnStateDisable();
        GetComponent<Animator>().enabled = false;
    }
    protected override void OnStateEnable()
    {
        base.OnStateEnable();
        GetComponent<Animator>().enabled = true;
    }
}
