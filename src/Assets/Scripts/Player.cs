/*
 * Drives the player ship: each frame it reads the touch or left-mouse press, turns a held press
 * into a clamped target position, and eases the transform toward that target in LateUpdate.
 * Outside gameplay it eases toward a separate UI target instead. activeState picks the mode: UI
 * follows rPosUI, Game follows rPosGame and allows firing, and LoseControl stops input-driven
 * motion so coroutines can move the ship. While the component is enabled, a looping Attack
 * coroutine fires volleys whose prefab depends on the buffs running in GamePlayingWindow, and the
 * wingman can mirror them. LevelPrepare, LevelBegin and LevelEnd step the ship through a level,
 * and Damage ends the run unless Lock_damage holds an entry.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : SingleMono<Player>, IFuncHP
{
    public enum ActiveState { Game, UI, LoseControl }
    #region Inspector 设定
    [Header("移动边界距离")]
    public float MoveEdgeDis = 30;
    public float BaseMoveSpeed = 1f;
    /// <summary>
    /// Movement multipliers keyed by source; LateUpdate uses TotalValueMultiply as the Game-mode
    /// speed.
    /// </summary>
    public MultiNumberValue speeds = new MultiNumberValue();
    
    public float slowP = 0.5f;

    /// <summary>
    /// Base shots per second, overwritten in LevelBegin from the develop table.
    /// </summary>
    public int FireSpeed = 1;
    /// <summary>
    /// Multipliers on FireSpeed; ignored whenever fireSpeedFixed has any entry.
    /// </summary>
    public MultiNumberValue fireSpeedP = new MultiNumberValue(5);
    /// <summary>
    /// When it has entries, its MaxValue replaces the computed fire rate outright.
    /// </summary>
    public MultiNumberValue fireSpeedFixed = new MultiNumberValue(5);

    [Header("攻击间隔的极限")]
    public float MiniDelta = 0.2f;
    public ulong FireDamage = 1;

    [Header("同排子弹的间隔")]
    public float offset = 3;

    /// <summary>
    /// Any entry here blocks Damage; the shield particle object itself is added and removed as an
    /// entry through Lock_shieldOn.
    /// </summary>
    public List<object> Lock_damage = new List<object>();

    Camera cam;
    public Transform wingmanPos;

    [Header("Effect")]
    [SerializeField] ParticleSystem deathLight;
    public ParticleSystem deathBoom, shield ,beginEnergyCost, finEnergyReward, updateBoom, fireOnAttack;
    public ParticleSystem[] flyNormal;
    public ParticleSystem[] flyFight;
    [Header("Effect")]
    public float lightDelta = 0.5f;
    public AudioClip deathBoomV;
    /// <summary>
    /// Created in Start; its callback shows the shield and adds it to Lock_damage when the set
    /// turns on, and reverses both when it turns off.
    /// </summary>
    public MultiControlSet<object> Lock_shieldOn;
    /// <summary>
    /// Key for this player's entry in virusSpeedEnv during the death display, so the same entry can
    /// be removed afterwards.
    /// </summary>
    object lockVirusMoveOnDeathAni = new object();
    #endregion

    #region Unity
    public override SingleMode singleMode { get => SingleMode.Replace_Old2New; }
    protected override bool Awake()
    {
        // Records the scene placement as the home position before base setup runs; LevelBegin,
        // CloseUIPosMove and LevelPrepare all return the ship here.
        beginPos = (Vector2)transform.position;

        return base.Awake();
    }

    private void Start()
    {
        // Starts in UI mode with the transform and the game target both at home.
        activeState = ActiveState.UI;
        rPosGame = transform.position = beginPos;
        Lock_shieldOn = new MultiControlSet<object>(false, (b) =>
        {
            if (b)
            {
                shield.gameObject.SetActive(true);
                Lock_damage.Add(shield);
            }
            else
            {
                shield.gameObject.SetActive(false);
                Lock_damage.Remove(shield);
            }
        });
        cam = SingleMono<GameArea>.Instance.gameCamera;
        (xRangeWorld, yRangeWorld) = (SingleMono<GameArea>.Instance.xRangeWorld, SingleMono<GameArea>.Instance.yRangeWorld);
        (xRangeWorld.x, xRangeWorld.y) = (xRangeWorld.x + MoveEdgeDis, xRangeWorld.y - MoveEdgeDis);
        (yRangeWorld.x, yRangeWorld.y) = (yRangeWorld.x + MoveEdgeDis, yRangeWorld.y - MoveEdgeDis);
        // Seeds speeds with the base speed under this player's key, so other sources can add or
        // remove their own entries beside it.
        speeds.Add(this, BaseMoveSpeed);
    }
    void OnEnable()
    {
        // The firing loop runs while the component is enabled; OnDisable's StopAllCoroutines also
        // ends any other coroutine started on this component.
        StartCoroutine(Attack());
    }
    
    void OnDisable()
    {
        StopAllCoroutines();
    }
    /// <summary>
    /// Starts a drag. The stored offset between the ship and the pointer's world position keeps the
    /// ship from jumping under the finger, and Update adds it back to each new pointer position. If
    /// nothing is pressed, the last inputPos is used, and the offset is skipped when inputPos is
    /// null.
    /// </summary>
    public void OnTouchDown()
    {
        if (Input.touchCount > 0)
            inputPos = (Input.GetTouch(0).position);
        if (Input.GetKey(KeyCode.Mouse0))
            inputPos = (Input.mousePosition);
        keyDown = true;

        if (inputPos != null)
            keyPosOffset = transform.position - ScreenToPlayerPos((Vector3)inputPos);

        GetComponent<PlayerFly>()?.EnterFight();
    }
    public void OnTouchUp()
    {
        keyDown = false;

        GetComponent<PlayerFly>()?.EnterNormal();
    }
    /// <summary>
    /// Raises the window's touch-down as if a press had just begun, then stores the current pointer
    /// so that Update sees no change next frame and does not raise it again.
    /// </summary>
    public void SimulateTouchDown()
    {
        Vector3? p = null;
        if (Input.touchCount > 0)
            p = Input.GetTouch(0).position;
        if (Input.GetKey(KeyCode.Mouse0))
            p = Input.mousePosition;
        SingleMono<GamePlayingWindow>.Instance.TouchDown();

        inputPos = p;
    }
    void Update()
    {
        Vector3? p = null;
        if (Input.touchCount > 0)
            p = Input.GetTouch(0).position;
        if (Input.GetKey(KeyCode.Mouse0))
            p = Input.mousePosition;

        // Reacts only to edges of the pressed state, comparing this frame's pointer with last
        // frame's inputPos.
        if (p.HasValue != inputPos.HasValue)
        {
            if (p.HasValue)
            {
                SingleMono<GamePlayingWindow>.Instance.TouchDown();
            }
            else
            {
                // During the three seconds after LevelBegin, a release goes straight to OnTouchUp
                // instead of through the window's TouchUp.
                if (LevelBeginPaushCd_ins != null)
                {
                    OnTouchUp();
                }
                else
                {
                    SingleMono<GamePlayingWindow>.Instance.TouchUp();
                }
            }
        }
        inputPos = p;
        // Press edges are tracked in every mode, but only Game mode turns the pointer into a
        // movement target.
        if (activeState != ActiveState.Game) return;
        if (p.HasValue && keyDown)
        {
            // Pointer world position plus the drag offset, clamped to the inset ranges set in
            // Start.
            rPosGame = ScreenToPlayerPos((Vector3)p) + (Vector3)keyPosOffset;
            rPosGame.x = Mathf.Clamp(rPosGame.x, xRangeWorld.x, xRangeWorld.y);
            rPosGame.y = Mathf.Clamp(rPosGame.y, yRangeWorld.x, yRangeWorld.y);
        }
    }
    /// <summary>
    /// Eases toward the current mode's target. In Game mode the step is deltaTime times the speed
    /// multiplier, floored at 0.3; in UI mode it is deltaTime times the configured UI speed.
    /// LoseControl leaves the transform to coroutines. A multiplier of 0.2 at 0.02 s per frame
    /// gives a step of 0.3 × 0.02 = 0.006 units.
    /// </summary>
    void LateUpdate()
    {
        Vector3 rPos;
        if (activeState == ActiveState.UI)
        {
            rPos = rPosUI;
        }
        else if (activeState == ActiveState.Game)
        {
            rPos = rPosGame;
            
        }
        else
        {
            return;
        }
        var v2 = (Vector2)(rPos - transform.position);
        float speedMulti = speeds.TotalValueMultiply;
        float deltaSpeed = Time.deltaTime * (activeState == ActiveState.Game ? (speedMulti > 0.3f ? speedMulti : 0.3f) : SingletonConfigInResource<GameConfig>.Instance.playerUIMoveSpeed);
        // Within one step of the target, the ship snaps exactly onto it instead of overshooting.
        if (Vector2.Distance((Vector2)transform.localPosition, rPos) > deltaSpeed)
        {
            transform.Translate(v2.normalized * deltaSpeed);
        }
        else
        {
            transform.localPosition = rPos;
        }
    }
    #endregion
    #region 其他
    public void LevelPrepare()
    { 
        StartCoroutine(LevelPrepareProcess());
    }
    
    /// <summary>
    /// Slides the ship in over 0.65 seconds of unscaled time, from the enter point's height at the
    /// home x to home. rPosGame is kept equal to the transform, and Vector3.Lerp clamps t/0.65 when
    /// the last frame passes 1.
    /// </summary>
    IEnumerator LevelPrepareProcess()
    {
        float t = 0;

        Vector2 posA = SingleMono<GameArea>.Instance.PlayerEnterPoint.position ;
        posA.x = beginPos.x;
        while (t < 0.65f)
        {
             yield return null;
            t += Time.unscaledDeltaTime;
            transform.position = rPosGame = Vector3.Lerp(posA , beginPos,t/0.65f);
        }
    }
    /// <summary>
    /// Non-null for three real-time seconds after LevelBegin; Update checks it to route touch
    /// releases.
    /// </summary>
    public Coroutine LevelBeginPaushCd_ins;
    /// <summary>
    /// Enters Game mode, activates any second weapon, puts the ship at home and loads fire rate and
    /// damage from the develop table. The saved levels are 1-based, so level 1 reads entry 0.
    /// </summary>
    public void LevelBegin()
    {
        activeState = ActiveState.Game;
        if(secondWeaponCur!=null)
        {
            secondWeaponCur?.ActiveWeapon();
        }
        transform.position = rPosGame = beginPos;

        GameConfig cfg = SingletonConfigInResource<GameConfig>.Instance;
        SaveData2 data = SingleMono<GameManager>.Instance.saveData;
        FireSpeed = cfg.developDataSet[data.dLv_fireSpeed -1].fireSpeed;
        FireDamage = cfg.developDataSet[data.dLv_fireDamage-1].fireDamage;
        beginEnergyCost.Play();
        LevelBeginPaushCd_ins = StartCoroutine(LevelBeginPaushCd());
    }
    IEnumerator LevelBeginPaushCd()
    {
        yield return new WaitForSecondsRealtime(3);
        LevelBeginPaushCd_ins = null;
    }
    /// <summary>
    /// Only a finished game starts the fly-out and switches to LoseControl so that LateUpdate stops
    /// steering; the second weapon is deactivated either way.
    /// </summary>
    public void LevelEnd()
    {
        if (SingleMono<GameManager>.Instance.gameFin.Value)
        {
            StartCoroutine(LevelPassProcess());
            activeState = ActiveState.LoseControl;
        }

        if (secondWeaponCur != null)
        {
            secondWeaponCur?.DisActiveWeapon();
        }
    }
    public void OpenUIPosMove()
    {
        // The UI target keeps the ship's current x and takes only the height of PlayerOpenUIPoint.
        var v = transform.position;
        v.y = SingleMono<GameArea>.Instance.PlayerOpenUIPoint.position.y;
        rPosUI = v;
    }
    public void CloseUIPosMove()
    {
        rPosUI = beginPos;
    }
    /// <summary>
    /// Waits 1.5 real seconds, then climbs at passLevelSpeed units per second for one real second,
    /// regardless of time scale.
    /// </summary>
    IEnumerator LevelPassProcess()
    {
        float t = 0;
        yield return new WaitForSecondsRealtime(1.5f);

        while(t < 1f)
        {
            yield return null;
            t += Time.unscaledDeltaTime;
            transform.position += Vector3.up * passLevelSpeed * Time.unscaledDeltaTime;
        }
    }

    #endregion

    #region Bullet
    public GameObject bullet, bulletDamage, bulletGold, bulletDamageGold;
    public Transform FirePoint;

    IEnumerator Attack()
    {
        while (true)
        {
            float fireSpeed = fireSpeedFixed.Count > 0 ? fireSpeedFixed.MaxValue : FireSpeed * fireSpeedP.TotalValueMultiply;
            float deTimeBullet = 1 / fireSpeed;
            int count = 1;
            if(activeState == ActiveState.Game)
            {
                // The wait is pinned to MiniDelta and the volley grows instead. With MiniDelta 0.2
                // (5 volleys per second) and a rate of 12, count is 12/5 = 2, plus one more with
                // chance 2/5. That averages 2.4 bullets per volley, or 12 per second.
                if (deTimeBullet < MiniDelta)
                {
                    deTimeBullet = MiniDelta;
                    float fsMini = 1 / MiniDelta;
                    count = (int)(fireSpeed / fsMini) + (UnityEngine.Random.Range(0, 1f) < fireSpeed % fsMini / fsMini ? 1 : 0);
                }
                // The loop still waits outside Game mode or without a press, so firing resumes on
                // the normal cadence.
                if (keyDown)
                {
                    CreateBullet(count);
                }
            }
            // WaitForSeconds uses scaled time, so slowing time also slows firing.
            yield return new WaitForSeconds(deTimeBullet);
        }
    }
    /// <summary>
    /// Lays out a volley symmetrically around FirePoint. Even counts place pairs at ±offset × 0.5,
    /// 1.5, and so on; odd counts place one centre bullet plus pairs at ±offset × 1, 2, and so on.
    /// With offset 3, count 4 gives ±1.5 and ±4.5, and count 3 gives 0 and ±3. A wingman in fight
    /// state duplicates each bullet from its own FirePoint.
    /// </summary>
    void CreateBullet(int count = 1)
    {
        AIPlayer ai = SingleMono<GamePlayingWindow>.Instance.aiIns;
        if (count % 2 == 0)
        {
            for (int i = 0; i < count; i += 2)
            {
                // i/2 is integer division, so i = 0, 2, 4 give multipliers 0.5, 1.5, 2.5.
                var rightShift = Vector3.right * offset * (0.5f + i / 2);
                CreateBulletAtPos(FirePoint.position, FirePoint.position + rightShift);
                var leftShift = -Vector3.right * offset * (0.5f + i / 2);
                CreateBulletAtPos(FirePoint.position, FirePoint.position + leftShift);

                if (ai != null && ai.fightStateOn)
                {
                    CreateBulletAtPos(ai.FirePoint.position, ai.FirePoint.position + rightShift);
                    CreateBulletAtPos(ai.FirePoint.position, ai.FirePoint.position + leftShift);
                }
            }
            count -= 2;
        }
        else
        {
            CreateBulletAtPos(FirePoint.position, FirePoint.position);
            if (ai != null && ai.fightStateOn)
            {
                CreateBulletAtPos(ai.FirePoint.position, ai.FirePoint.position);
            }               
            

            for (int i = 1; i < count; i += 2)
            {
                var rightShift = Vector3.right * offset * (1 + i / 2);
                var leftShift = -Vector3.right * offset * (1 + i / 2);

                CreateBulletAtPos(FirePoint.position, FirePoint.position + rightShift);
                CreateBulletAtPos(FirePoint.position, FirePoint.position + leftShift);

                if (ai != null && ai.fightStateOn)
                {
                    CreateBulletAtPos(ai.FirePoint.position, ai.FirePoint.position + rightShift);
                    CreateBulletAtPos(ai.FirePoint.position, ai.FirePoint.position + leftShift);
                }
            }
            count--;
        }
    }

  
    /// <summary>
    /// Picks the prefab from the buffs running in GamePlayingWindow, where a non-null buff process
    /// means the buff is active. forceHit switches to the F_ set, and moneyShot together with
    /// fireDamageAdd picks the combined bullet over either one alone.
    /// </summary>
    GameObject CreateBulletAtPos(Vector3 sPos, Vector3 tPos)
    {
        var prefab = bullet;
        var gamePlayingUI = SingleMono<GamePlayingWindow>.Instance;
        if(gamePlayingUI.buffProcess_forceHit == null)
        {
            if (gamePlayingUI.buffProcess_moneyShot != null && gamePlayingUI.buffProcess_fireDamageAdd != null)
            {
                prefab = bulletDamageGold;
            }
            else if (gamePlayingUI.buffProcess_moneyShot != null)
            {
                prefab = bulletGold;
            }
            else if (gamePlayingUI.buffProcess_fireDamageAdd != null)
            {
                prefab = bulletDamage;
            }
        }
        else
        {
            if (gamePlayingUI.buffProcess_moneyShot != null && gamePlayingUI.buffProcess_fireDamageAdd != null)
            {
                prefab = F_bulletDamageGold;
            }
            else if (gamePlayingUI.buffProcess_moneyShot != null)
            {
                prefab = F_bulletGold;
            }
            else if (gamePlayingUI.buffProcess_fireDamageAdd != null)
            {
                prefab = F_bulletDamage;
            }
            else
            {
                prefab = F_bullet;
            }
        }

        var go = Instantiate(prefab);
        go.gameObject.SetActive(true);
        go.transform.SetParent(SingleMono<GameArea>.Instance.transform);
        // Spawns 20% of the way toward the target and gives the bullet the remaining 80% as its
        // initial move. A side bullet 3 units out spawns 0.6 out with initMove (2.4, 0, 0); a
        // centre bullet gets a zero vector.
        sPos = go.transform.position = Vector3.Lerp(sPos, tPos, 0.2f);
        go.GetComponent<Move_Simple>().initMove = tPos - sPos;
        return go;
    }
    public GameObject F_bullet, F_bulletDamage, F_bulletGold, F_bulletDamageGold;
    #endregion

    #region 第二武器
    public SecondWeaponBase secondWeaponCur;
    /// <summary>
    /// Does nothing when the new prefab has the same type as the current weapon, including when
    /// both are null. Otherwise it destroys the current weapon and, if a prefab is given,
    /// instantiates it as a child at the ship's origin without activating it.
    /// </summary>
    public void SetSecondWeapon(SecondWeaponBase weaponPrefab)
    {
       
        if(weaponPrefab?.GetType() == secondWeaponCur?.GetType())
        {
            return;
        }
        if (secondWeaponCur != null)
            Destroy(secondWeaponCur.gameObject);
        if (weaponPrefab == null)
            return;
        secondWeaponCur = Instantiate(weaponPrefab, transform);
        secondWeaponCur.gameObject.SetActive(true);
        secondWeaponCur.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// FireBall and Missile copy these values into their explosion settings only when activated, so
    /// values set later take effect on their next activation.
    /// </summary>
    public void SetSecondWeaponDamage(float[] paraA,float[] paraB)
    {
        if (secondWeaponCur == null)
            return;
        secondWeaponCur.paraA = (paraA);
        secondWeaponCur.paraB = (paraB);
    }
    #endregion
    /// <summary>
    /// Ignored while Lock_damage has entries or outside Game mode; otherwise any hit ends the run.
    /// Switching to LoseControl first makes later hits return early.
    /// </summary>
    public void Damage(ulong v)
    {
        if(Lock_damage.Count > 0)
        {
            return;
        }
        if (!(activeState == ActiveState.Game)) return;
        activeState = ActiveState.LoseControl;
        SingleMono<GameManager>.Instance.GameFail();

    }

   
    public void Recover(ulong v)
    {
        
    }

    /// <summary>
    /// Constant; no health is tracked, because Damage either ignores a hit or fails the game.
    /// </summary>
    public float CurHp { get { return 1; } }

    /// <summary>
    /// Blinks the Head sprite over six real-time steps lightDelta apart, off on even steps and on
    /// on odd ones, so it ends visible; with 0.5 this takes 3 seconds. The zero entry it adds to
    /// virusSpeedEnv must later be removed by DeathReasonShowDeathProcess or DeathReasonShowRelive.
    /// </summary>
    public System.Collections.IEnumerator DeathReasonShow()
    {
        var headRenderer = transform.Find("Head").GetComponentInChildren<SpriteRenderer>();

        if (deathLight)
        {
            deathLight?.Play();
        }

        SingleMono<GamePlayingWindow>.Instance.virusSpeedEnv.Add(lockVirusMoveOnDeathAni, 0);

        for (int i = 0; i <= 5; i++)
        {
            headRenderer.enabled = (i % 2) == 1;
            yield return new WaitForSecondsRealtime(lightDelta);
        }
    }

    /// <summary>
    /// 0.38 real seconds after the death sound, it spawns the explosion where the ship is, drops
    /// the ship 1000 units down and removes the virusSpeedEnv entry.
    /// </summary>
    public System.Collections.IEnumerator DeathReasonShowDeathProcess()
    {
        if (deathLight)
        {
            deathLight?.Stop();
        }
        SingleMono<GameManager>.Instance.PlayAudioClipOneShot(deathBoomV , SingletonConfigInResource<GameConfig>.Instance.Voice_roleDeath);
        yield return new WaitForSecondsRealtime(0.38f);
        GameAreaEx.CreateObjInGameArea(deathBoom, transform.position);
        transform.position += Vector3.down * 1000f;
        SingleMono<GamePlayingWindow>.Instance.virusSpeedEnv.Remove(lockVirusMoveOnDeathAni);
        activeState = ActiveState.LoseControl;
    }

    /// <summary>
    /// Ends the death display without the explosion, stopping the light and removing the
    /// virusSpeedEnv entry.
    /// </summary>
    public void DeathReasonShowRelive()
    {
        if (deathLight)
        {
            deathLight?.Stop();
        }
        SingleMono<GamePlayingWindow>.Instance.virusSpeedEnv.Remove(lockVirusMoveOnDeathAni);
    }


    #region 遥控
    #region 输入(触控，键鼠)
    /// <summary>
    /// Set by OnTouchDown and cleared by OnTouchUp; it gates steering and firing and is also read
    /// by second weapons.
    /// </summary>
    internal bool keyDown;
    Vector2 keyPosOffset;

    /// <summary>
    /// Pointer screen position from the last Update, or null when nothing is pressed.
    /// </summary>
    Vector3? inputPos;
    #endregion

    Vector2 xRangeWorld, yRangeWorld;

    #region 坐标转换
    /// <summary>
    /// Converts the stored inputPos with the game camera, so inputPos must be non-null here; the
    /// result keeps the ship's own z.
    /// </summary>
    Vector3 ScreenToPlayerPos(Vector3 pos)
    {
        float z = transform.position.z;
        var v = cam.ScreenToWorldPoint(inputPos.Value);
        return new Vector3(v.x, v.y, z);
    }
    #endregion
    #endregion

    #region 移动位置
    public Player.ActiveState activeState;
    Vector2 beginPos;
    /// <summary>
    /// Movement targets for Game and UI mode; LateUpdate picks one by activeState.
    /// </summary>
    Vector3 rPosGame;
    Vector3 rPosUI;
#endregion
    public float passLevelSpeed;
}
