/*
 * Pickup that drifts through the play area and grants a buff or debuff on touching the player. It
 * starts moving up and to one side, curves downward as its vertical part falls, and bounces off
 * walls. After configured delays it plays its warning animation and then becomes removable through
 * DestroyTryOnLight. On player contact it plays its sound and passes its ToolType to the matching
 * GamePlayingWindow method.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Security;
using UnityEngine;

public class ToolItem : MonoBehaviour
{
    public enum ToolType { fireSpeedAdd, virusSlow, moneyShot, fireDamageAdd, wingman, virusBig, playerSlow, virusFast,forceHit,shield}
    Vector2 MoveDir;
    public float speed;
    public float speedFall = 1;
    /// <summary>
    /// Both delays use scaled time; timeOut only permits removal and does not destroy the item by
    /// itself.
    /// </summary>
    IEnumerator Start()
    {
        InitMoveDir();

        GameConfig cfg = SingletonConfigInResource<GameConfig>.Instance;
        yield return new WaitForSeconds(cfg.toolItemRemindAfter);
        GetComponent<Animator>().Play("Process");
        yield return new WaitForSeconds(cfg.toolItemDisappearAfterRemind);
        timeOut = true;
    }

    bool timeOut;
    public void DestroyTryOnLight()
    {
        if (!timeOut) return;
        Destroy(gameObject);
    }

    private void Update()
    {
        // Lowers the vertical part until it reaches -1 and leaves x alone. Because movement uses
        // the normalized vector, a start of (0.7, 0.7) ends heading along about (0.57, -0.82).
        if(MoveDir.y > -1f)
        {
            MoveDir.y -= Time.deltaTime * speedFall;
        }
        transform.Translate(MoveDir.normalized * Time.deltaTime * speed);
    }
    /// <summary>
    /// A p of 0 picks the side at random, since Random.Range(0, 2) returns 0 or 1. Both components
    /// are drawn from 0.5 to 1, so the start points upward at 27 to 63 degrees from horizontal.
    /// </summary>
    void InitMoveDir(int p = 0)

    {
        if (p == 0)
            p = Random.Range(0, 2) > 0 ? 1 : -1;
        Vector2 v = new Vector2(Random.Range(0.5f, 1) * p, Random.Range(0.5f, 1) );
        MoveDir = v.normalized;
    }
    public ToolItem.ToolType toolType;
    public bool BuffElseDebuff;
    public AudioClip audioClip;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        string otherTag = collision.gameObject.tag;
        Wall wall = collision.gameObject.GetComponent<Wall>();
        if (otherTag == "WallSide" || otherTag == "WallD" || otherTag == "WallU")
        {
            if (wall != null)
            { 
                // Only walls carrying a Wall component reflect the direction about its normal.
                MoveDir = Vector2.Reflect(MoveDir, wall.normal);
            }
        }
        else if(otherTag == "Player")
        {
            // Destroy takes effect at the end of the frame, so the sound and the buff call below
            // still run.
            Destroy(gameObject);
            SingleMono<GameManager>.Instance.PlayAudioClipOneShot(audioClip , SingletonConfigInResource<GameConfig>.Instance.Voice_gotToolItem);
            var playingUI = SingleMono<GamePlayingWindow>.Instance;
            switch (toolType)
            {
                case ToolType.fireSpeedAdd:
                    playingUI.Buff_fireSpeedAdd();
                    break;
                case ToolType.virusSlow:
                    playingUI.Buff_virusSlow();
                    break;
                case ToolType.moneyShot:
                    playingUI.Buff_moneyShot();
                    break;
                case ToolType.fireDamageAdd:
                    playingUI.Buff_fireDamageAdd();
                    break;
                case ToolType.wingman:
                    playingUI.Buff_wingman();
                    break;
                case ToolType.virusBig:
                    playingUI.Buff_virusBig();
                    break;
                case ToolType.playerSlow:
                    playingUI.Buff_playerSlow();
                    break;
                case ToolType.virusFast:
                    playingUI.Buff_virusFast();
                    break;
                case ToolType.forceHit:
                    playingUI.Buff_forceHit();
                    break;
                case ToolType.shield:
                    playingUI.Buff_shield();
                    break;
            }
        }
    }
}
