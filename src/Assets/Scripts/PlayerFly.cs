/*
 * Switches the ship between cruising and attacking looks: each method sets an Animator trigger,
 * toggles the attack fire effect, and plays one particle group while stopping the other. Player
 * calls EnterFight on touch down and EnterNormal on touch up.
 */
using UnityEngine;

public class PlayerFly : MonoBehaviour
{
    public ParticleSystem[] flyNormal;
    public ParticleSystem[] flyFight;
    public ParticleSystem fireOnAttack;
    public void EnterNormal()
    {
        fireOnAttack.Stop();
        GetComponent<Animator>().SetTrigger("toNormal");
        foreach (var a in flyNormal)
        {
            a.Play();
        }
        foreach (var a in flyFight)
        {
            a.Stop();
        }
    }
    public void EnterFight()
    {
        fireOnAttack.Play();
        GetComponent<Animator>().SetTrigger("toFight");
        foreach (var a in flyNormal)
        {
            a.Stop();
        }
        foreach (var a in flyFight)
        {
            a.Play();
        }
    }

    private void Test()
    {
        GetComponent<UnityEngine.Playables.PlayableDirector>().Play(null, UnityEngine.Playables.DirectorWrapMode.Loop);
    }
}
