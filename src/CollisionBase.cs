/*
 * Applies damage when a bullet or area touches something with an IFuncHP in its parents.
 * EnterCollision is called from subclass collision callbacks. It filters by hitTarget, handles
 * each IFuncHP at most once and computes damage from damageMode. It can also pay the player, knock
 * the target back or flip its vertical movement, then counts down DestroyAfterDamageTimes or
 * DestroyAfterHpOver to decide when to destroy itself. EDestroy and OnDestroy share
 * destroyCreateFin, so the destroyCreate objects are spawned once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameD;

public class CollisionBase : MonoBehaviour
{
    public GameObject[] destroyCreate;
    public bool destroyCreateOnWorld;
    public AudioClip hitVirus;

    public enum DmageMode
    {
        Fixed,
        PlyerDamageBase,
        CostHp
    }

    public HitTarget hitTarget = HitTarget.Virus;

    /// <summary>
    /// Decremented per hit, and destruction happens only at exactly zero. A start of -1 goes to -2
    /// and never reaches zero.
    /// </summary>
    [Header("-1 as 99999")] public int DestroyAfterDamageTimes = 1;
    /// <summary>
    /// Remaining damage budget, counted down only while positive, which also caps CostHp damage; at
    /// -1 the budget check is skipped.
    /// </summary>
    internal float DestroyAfterHpOver = -1;

    public DmageMode damageMode;

    [ConditionHideEnum("damageMode", "Fixed", info = "固定伤害")]
    public ulong Damage;

    [ConditionHideEnum("damageMode", "PlyerDamageBase", info = "玩家伤害倍率")]
    public float DamageP;

    public bool hitInsMoneyForPlayer;

    [Header("EffectVirus")] public bool hitBack;
    public bool backMove;

    [ConditionHideBool("hitBack", info = "击退距离")]
    public float hitBackDis;

    [ConditionHideBool("hitBack", info = "击退时间")]
    public float hitBackDuring;

    public enum HitTarget
    {
        Player,
        Virus,
        Both
    }

    public ParticleSystem hitEffect;
    /// <summary>
    /// Every IFuncHP this instance has already met, including ones the target filter rejected.
    /// </summary>
    List<IFuncHP> damageFin = new List<IFuncHP>();
    bool destroyCreateFin;

    public void EnterCollision(Collision2D c)
    {
        if (!enabled)
        {
            return;
        }

        var hp = c.gameObject.GetComponentInParent<IFuncHP>();
        if (hp != null)
        {
            if (damageFin.Contains(hp))
            {
                return;
            }

            // Added before the target filter, so a rejected target is also remembered and ignored
            // on later contacts.
            damageFin.Add(hp);
            switch (hitTarget)
            {
                case HitTarget.Player:
                    // Player mode needs both a Player component and the touched object's own tag
                    // to be Player.
                    if (hp is not Player || c.gameObject.tag != "Player")
                    {
                        return;
                    }

                    break;
                case HitTarget.Virus:
                    if (hp is not VirusCommon)
                    {
                        return;
                    }

                    SingleMono<GameManager>.Instance.PlayAudioClipOneShot(hitVirus,
                        SingletonConfigInResource<GameConfig>.Instance.Voice_bulletHit);
                    (hp as VirusCommon).HitEffect(c.contacts[0].point, c.contacts[0].normal, hitEffect);

                    break;
                case HitTarget.Both:
                    break;
            }

            ulong dmg = 0;
            switch (damageMode)
            {
                case DmageMode.Fixed:
                    dmg = Damage;
                    break;
                case DmageMode.PlyerDamageBase:
                    // Player FireDamage scaled by DamageP and truncated: FireDamage 120 with
                    // DamageP 1.5 gives 180.
                    dmg = (ulong)(((float)SingleMono<Player>.Instance.FireDamage) * DamageP);
                    break;
                case DmageMode.CostHp:
                    // CostHp deals the smaller of the remaining budget and the target's current
                    // HP: budget 50 against HP 30 deals 30, against HP 80 deals 50.
                    if (hp.CurHp > DestroyAfterHpOver)
                    {
                        dmg = (ulong)DestroyAfterHpOver;
                    }
                    else
                    {
                        dmg = (ulong)hp.CurHp;
                    }

                    break;
            }

            if (hitInsMoneyForPlayer)
            {
                var gm = SingleMono<GameManager>.Instance;
                // Pays 0.5% of the level's total money as one flying coin from this object's world
                // position; a total of 10000 gives 50.
                gm.LevelMoneyAddWithEffect(
                    (ulong)(gm.moneyTotalCurLevel * 0.005f),
                    SaveData.MoneyEffect.FlyMoney,
                    new SaveData.MoneyChangePara()
                    {
                        beginPos = transform.position,
                        beginPosIsScreenPos = false,
                        effectCount = 1
                    });
            }

            if (hitBack)
            {
                // Started on the GamePlayingWindow singleton, so the push keeps running after this
                // object destroys itself on the same hit.
                SingleMono<GamePlayingWindow>.Instance.StartCoroutine(HitBackProcess(c.transform));
            }

            // Makes the target's vertical move direction non-negative, so a virus moving down
            // turns to move up.
            if (backMove)
            {
                var vr = hp as VirusCommon;
                var dir = vr.MoveDir;
                if (dir.y < 0)
                {
                    dir.y *= -1;
                }

                vr.MoveDir = dir;
            }

            hp.Damage(dmg);
            DestroyAfterDamageTimes--;
            if (DestroyAfterDamageTimes == 0 && enabled)
            {
                // Disabling makes any further EnterCollision call return at the top.
                enabled = false;
                EDestroy();
            }
            else if (DestroyAfterHpOver > 0)
            {
                // The budget shrinks by the damage dealt: 100 after a 30 hit leaves 70, and the
                // object is destroyed once it reaches zero or below.
                DestroyAfterHpOver -= dmg;
                if (DestroyAfterHpOver <= 0)
                {
                    EDestroy();
                }
            }
        }
    }

    [ConditionHideBool("detachChildParticle")]
    public float destroyDelay = 1;

    void EDestroy()
    {
        if (!destroyCreateFin)
        {
            destroyCreateFin = true;
            DestroyCreateExcute();
        }

        if (detachChildParticle)
        {
            // Moves the object far out of view at once, while the actual destruction waits
            // destroyDelay seconds.
            transform.position += Vector3.up * 1000;
            Destroy(gameObject, destroyDelay);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool detachChildParticle;

    /// <summary>
    /// Covers destruction by any other path, such as the area timer, so destroyCreate still spawns
    /// exactly once.
    /// </summary>
    void OnDestroy()
    {
        if (!destroyCreateFin)
            DestroyCreateExcute();
    }

    void DestroyCreateExcute()
    {
        //创建特效
        foreach (var obj in destroyCreate)
        {
            // Spawns under this object's parent, or at scene root when destroyCreateOnWorld is
            // set; the prefab's scale is copied.
            GameObject insObj = Instantiate(obj, destroyCreateOnWorld ? null : transform.parent);
            insObj.transform.position = transform.position;
            insObj.transform.localScale = obj.transform.localScale;
            insObj.SetActive(true);
        }
    }

    IEnumerator HitBackProcess(Transform hit)
    {
        // A straight velocity away from this object that covers hitBackDis in hitBackDuring: 2
        // units over 0.5 s is 4 units per second.
        var move = (hit.position - transform.position).normalized * hitBackDis / hitBackDuring;
        float t = 0;
        while (t < hitBackDuring)
        {
            yield return null;
            // Stops if the hit object is destroyed mid-push.
            if (!hit)
            {
                break;
            }

            t += Time.deltaTime;
            hit.Translate(move * Time.deltaTime, Space.World);
        }
    }
}
