/*
 * Core of every virus: it moves and bounces inside the walls, carries HP, size, drops and effects,
 * and reports to Creater. Spawners set SizeLevel, HP and drops; Start then picks a direction,
 * assigns a sorting layer and grants half a second of damage immunity. Damage lowers HP and feeds
 * level progress. At zero HP the virus either splits or drops, and both paths remove it from
 * Creater's live list. Each LockState list blocks movement, damage or skill use while it holds any
 * entry.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

public class VirusCommon : MonoBehaviour, IFuncHP
{
	public AudioClip audioClip;

	public VirusCommon prefab;

	internal Animator ani;

	[Flags]
	public enum State
	{
		None = 0b0,
		All = -1,
		Slow = 0b1,
		Fast = 0b10,
		Big = 0b100,
	}

	/// <summary>
	/// 希望每个生物进入碰撞体的时候有这个效果
	/// </summary>
	public List<object> LockState_Move = new List<object>();
	public List<object> LockState_Damage = new List<object>();
	public List<object> LockState_SkillUse = new List<object>();
	/// <summary>
	/// The first InitMoveDir call sets this flag. Split children call InitMoveDir before their own
	/// Start, so the call in Start keeps their upward direction.
	/// </summary>
	bool moveDirInited = false;
	State state;

	IEnumerator Start()
	{
		ani = GetComponent<Animator>();
		InitMoveDir(0, true);

		var layer = SingleMono<Creater>.Instance.GetLayerAuto();
		GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = layer;
		srBody.sortingOrder = layer;
		GetComponentInChildren<Canvas>().sortingOrder = layer;

		// Using a private token means only this lock is removed after 0.5 s; any other locks added
		// in the meantime stay.
		var lockDamageHere = new object();

		LockState_Damage.Add(lockDamageHere);
		yield return new WaitForSeconds(0.5f);
		LockState_Damage.Remove(lockDamageHere);
	}

	#region 数值等
	float MoveSpeedBase
	{
		get
		{
			return SingletonConfigInResource<GameConfig>.Instance.virusBaseSpeed;
		}

	}

	void InitMoveDir(int p = 0, bool downElseUp = true, bool forceSet = false)
	{
		if (moveDirInited && !forceSet)
		{
			return;
		}
		moveDirInited = true;

		if (p == 0)
		{
			p = UnityEngine.Random.Range(0, 2) > 0 ? 1 : -1;
		}

		// x is 0.5 to 1 toward side p (random when p is 0), and y is -0.5 to -1, flipped upward
		// when downElseUp is false. Example: p=-1 heading down gives about (-0.7,-0.8) before
		// normalizing.
		var dir = new Vector2(UnityEngine.Random.Range(0.5f, 1f) * p, UnityEngine.Random.Range(-0.5f, -1f) * (downElseUp ? 1 : -1));
		SetMoveDir(dir.normalized);
	}

	[ContextMenu("Test")]
	void Test()
	{
		SetMoveDir(TestDir);
	}

	public void SetMoveDir(Vector2 dir)
	{
		MoveDir = dir;
	}

	Vector2 moveDir;
	public Vector2 MoveDir
	{
		get
		{
			return moveDir;
		}
		set
		{
			// Every assignment is normalized, including the += in Update.
			moveDir = value.normalized;
		}
	}

	public void Update()
	{
		if (LockState_Move.Count > 0)
		{
			return;
		}
		textHP.transform.rotation = Quaternion.identity;
		transform.Translate(
			MoveDir * Time.deltaTime * SpeedCur
		);
		// While the direction is less than steeply downward, it bends down a little each frame,
		// and the setter renormalizes it.
		if (MoveDir.y > -0.5f)
		{
			MoveDir += Vector2.down * Time.deltaTime * SingletonConfigInResource<GameConfig>.Instance.virusFallSpeed;
		}
		// Spin follows the horizontal component, so viruses moving left and right spin in opposite
		// directions.
		transform.Rotate(Vector3.forward
			* moveDir.x * Time.deltaTime * roP);
	}

	public Vector2 TestDir;
	public SpriteRenderer srBody;

	internal bool inGameArea = false;
	public float roP = 1;

	#region speed
	public MultiNumberValue speedsBuff = new MultiNumberValue(5);
	public float SpeedCur
	{
		get
		{
			// Speed is the product of the hit slow (only inside the slow window after a hit), the
			// size factor, the base speed, the virus's buffs and the window's environment
			// multiplier.
			var beHitP = Time.time - lastTimeBeHit < SingletonConfigInResource<GameConfig>.Instance.virusBeHitSlowDuring ? SingletonConfigInResource<GameConfig>.Instance.virusBeHitSlowValue : 1f;
			var sizeP = SingletonConfigInResource<GameConfig>.Instance.virusSizeLevels[SizeLevel - 1].speedP;
			return beHitP * sizeP * MoveSpeedBase * speedsBuff.TotalValueMultiply * SingleMono<GamePlayingWindow>.Instance.virusSpeedEnv.TotalValueMultiply;
		}
	}
	#endregion

	#region hp
	internal ulong MaxHP;
	ulong hp;
	public Transform SizeLevelNode;
	internal int sizeLevelOffset;
	public Text textHP;
	public ulong Hp
	{
		get { return hp; }
		set
		{
			hp = value;
			// Any exception while updating the label is swallowed, so the new HP is still stored.
			try
			{
				textHP.text = NumberT.NumberToShort(hp, "0.0");
			}
			catch
			{
			}
		}
	}


	Color GetColorCur()
	{
		var atkes = SingleMono<Player>.Instance.FireDamage * (ulong)SingleMono<Player>.Instance.FireSpeed;
		var hpP = (float)Hp / ((float)atkes);

		Color c, cNext;
		c = cNext = Color.white;
		float p = 0;

		var cfgs = SingletonConfigInResource<GameConfig>.Instance.colorHpStrs;
		for (int i = cfgs.Length - 1; i >= 0; i--)
		{
			if (hpP > cfgs[i].playerFireForceP * atkes)
			{
				cNext = c = cfgs[i].color;
				p = 0f;
				if (i >= cfgs.Length - 1)
				{
					break;
				}
				else
				{
					cNext = cfgs[i + 1].color;
					p = (hpP - cfgs[i].playerFireForceP * atkes) / (cfgs[i + 1].playerFireForceP * atkes - cfgs[i].playerFireForceP * atkes);
					break;
				}
			}
		}
		return Color.Lerp(c, cNext, p);
	}



	public int SizeLevel
	{
		get
		{
			return sizeLevel;
		}
		set
		{
			sizeLevel = value;
			// Scale comes from config entry sizeLevel + sizeLevelOffset - 1, so the config must
			// contain that index.
			SizeLevelNode.localScale = Vector3.one * SingletonConfigInResource<GameConfig>.Instance.virusSizeLevels[sizeLevel + sizeLevelOffset - 1].scale * SingleMono<GamePlayingWindow>.Instance.virusSizeEnv.TotalValueMultiply;
		}
	}
	#endregion

	private void OnCollisionEnter2D(Collision2D collision)
	{
		var tag = collision.gameObject.tag;
		var w = collision.gameObject.GetComponent<Wall>();

		if (tag == "WallSide")
		{
			if (w != null)
			{
				MoveDir = Vector2.Reflect(MoveDir, w.normal);
				// After a side bounce the vertical part is raised to a magnitude of at least 0.5,
				// so the virus cannot skim sideways between the walls.
				if (Mathf.Abs(MoveDir.y) < 0.5f)
				{
					if (moveDir.y > 0)
					{
						moveDir.y = 0.5f;
					}
					else
					{
						moveDir.y = -0.5f;
					}
				}
			}
		}
		else if (tag == "WallD")
		{
			// Hitting the bottom wall sends the virus back to the top instead of removing it.
			SingleMono<GameArea>.Instance.ResetVirusToTop(this);
		}
		else if (tag == "Player")
		{
			SingleMono<Player>.Instance.Damage(1);
		}
	}

	int sizeLevel = 1;
	int stepNeed = 10;
	int step = 0;
	private void OnCollisionStay2D(Collision2D collision)
	{
		// One counter is shared by all contacts, so the checks below run on every tenth stay call.
		step++;
		{
			if (step < stepNeed)
			{
				return;
			}
			step = 0;
		}

		var tag = collision.gameObject.tag;
		var w = collision.gameObject.GetComponent<Wall>();
		// Touching the top wall while inside the area re-rolls a downward direction.
		if (tag == "WallU" && w != null)
		{
			if (inGameArea)
			{
				InitMoveDir(0, true, true);
			}
		}
		else if (tag == "WallSide")
		{
			// The direction is reflected only while the virus moves into the wall, so one already
			// moving away is not turned back.
			if (MoveDir.x * w.normal.x < 0)
			{
				MoveDir = Vector2.Reflect(moveDir, w.normal);
			}
			if (Mathf.Abs(MoveDir.y) < 0.5f)
			{
				if (moveDir.y > 0)
				{
					moveDir.y = 0.5f;
				}
				else
				{
					moveDir.y = -0.5f;
				}
			}
		}
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		var tag = collision.gameObject.tag;
		var w = collision.gameObject.GetComponentInChildren<Wall>();//两层,所以需要自动往内找
		if (tag == "WallU" && w != null)
		{
			inGameArea = true;
		}
	}

	void CollisionDetail(string collisionTag, Wall w)
	{
	}
	#endregion

	float lastTimeBeHit;

	public ParticleSystem hitEffect;
	public ParticleSystem deathEffect;
	public Color EffectColor;

	public void HitEffect(Vector3 pos, Vector3 normal, ParticleSystem hitEffectBullet)
	{
		if (LockState_Damage.Count > 0)
		{
			return;
		}

		// The impact effect appears at most once per 0.05 s, while the bullet's own effect appears
		// on every hit.
		if (hitEffectCdProcess_ins == null)
		{
			hitEffectCdProcess_ins = StartCoroutine(HitEffectCdProcess());
			var nodeE = CreateEffect(hitEffect, false);
			nodeE.transform.position = pos;
			nodeE.transform.rotation = Quaternion.LookRotation(Vector3.forward, normal);
		}
		if (hitEffectBullet != null)
		{
			CreateEffect(hitEffectBullet, false).transform.position = pos;
		}
	}

	internal ulong DropMoney
	{
		get
		{
			return dropMoney;
		}
		set
		{
			// A value of 0 becomes 1, so every drop pays at least one.
			dropMoney = value > 0 ? value : 1;
		}
	}

	ulong dropMoney;
	int dropEffectCount;

	internal int DropEffectCount
	{
		get
		{
			return dropEffectCount;
		}
		set
		{
			dropEffectCount = value > 0 ? value : 1;
		}
	}

	public float CurHp
	{
		get
		{
			return (float)Hp;
		}
	}
	public Action onGotDamage;
	Coroutine BeHitProcess_ins;
	static int c2;
	IEnumerator BeHitProcess()
	{
		var cfg = SingletonConfigInResource<GameConfig>.Instance;

		var s1 = (Vector2)srBody.transform.localScale;
		// Dividing the shrink by the size node's scale keeps the visible shrink about the same for
		// every size. The body shrinks over virusShrinkDuring and grows back over
		// virusShrinkDuring2, and the handle stops hits from stacking.
		var s2 = -cfg.virusShrinkRange * Vector2.one / SizeLevelNode.localScale.x + s1;
		{//缩放
			float t = 0;
			while (t < cfg.virusShrinkDuring)
			{
				yield return null;
				t += Time.deltaTime;
				srBody.transform.localScale = Vector2.Lerp(s1, s2, t / cfg.virusShrinkDuring);
			}
			t = 0;
			while (t < cfg.virusShrinkDuring2)
			{
				yield return null;
				t += Time.deltaTime;
				srBody.transform.localScale = Vector2.Lerp(s1, s2, 1 - t / cfg.virusShrinkDuring2);
			}
		}
		BeHitProcess_ins = null;
	}

	public void Damage(ulong fireDamage)
	{
		if (LockState_Damage.Count > 0)
		{
			return;
		}
		if (BeHitProcess_ins == null)
		{
			BeHitProcess_ins = StartCoroutine(BeHitProcess());
		}
		ani.Play("BeHit");
		lastTimeBeHit = Time.time;

		// Progress counts only HP actually removed: a hit of 100 on a virus with 30 HP reports 30.
		var levelLeftCount = fireDamage;
		{
			if (Hp > fireDamage)
			{
				Hp -= fireDamage;
			}
			else
			{
				levelLeftCount = Hp;
				Hp = 0;
				// This lock is never removed, so further hits before the virus is removed do
				// nothing.
				LockState_Damage.Add(new object());

				if (SizeLevel > 1)
				{
					Split();
				}
				else
				{
					Drop();
				}

				var gm = SingleMono<GameManager>.Instance;
				{//道具
					if (gm.toolItemDropLeft > 0)
					{
						var config = SingletonConfigInResource<GameConfig>.Instance;
						if (UnityEngine.Random.Range(0f, 1f) < config.toolItemChance)
						{
							var count = 1;
							if (UnityEngine.Random.Range(0f, 1f) < config.toolItemDoubleChance)
							{
								count = 2;
							}
							gm.toolItemDropLeft -= count;

							{
								for (int i = 0; i < count; i++)
								{
									var level = SingleMono<GameManager>.Instance.saveData.curLevel;
									// Example with 8 tool items: levels 1-4 drop the tool at index
									// level-1, and from level 5 on a random tool drops.
									int toolIndex = level > config.toolItems.Length - 4 ? UnityEngine.Random.Range(0, config.toolItems.Length) : level - 1;
									GameAreaEx.CreateObjInGameArea(config.toolItems[toolIndex].toolItem, transform.position);
								}
							}
						}
					}
				}

				CreateEffect(deathEffect);

				SingleMono<GameManager>.Instance.PlayAudioClipOneShot(audioClip
					, SingletonConfigInResource<GameConfig>.Instance.Voice_virusDeath
					);

				SingleMono<GameBac>.Instance.Shock();
				SingleMono<GameArea>.Instance.Shock();
				SingleMono<GameManager>.Instance.NativeShock(0.02f);
				if (DropMoney != 0)
				{
					SingleMono<GameManager>.Instance.LevelMoneyAddWithEffect(DropMoney,
						GameD.SaveData.MoneyEffect.FlyMoney,
						new GameD.SaveData.MoneyChangePara()
						{
							beginPos = transform.position,
							beginPosIsScreenPos = false,
							effectCount = DropEffectCount
						});
				}
			}
		}

		onGotDamage?.Invoke();
		//剩余伤害
		SingleMono<Creater>.Instance.VirusGotDamage(levelLeftCount);
	}




	Coroutine hitEffectCdProcess_ins, hitEffectCdProcess2_ins;
	private IEnumerator HitEffectCdProcess()
	{
		yield return new WaitForSeconds(0.05f);
		hitEffectCdProcess_ins = null;
	}

	private IEnumerator HitEffectCdProcess2()
	{
		yield return null;
		hitEffectCdProcess2_ins = null;
	}

	public ParticleSystem CreateEffect(ParticleSystem ps, bool setScale = true)
	{
		var node = Instantiate(ps);
		foreach (var item in node.GetComponentsInChildren<ParticleSystem>(true))
		{
			// Particle systems whose names contain "!setColor", and inactive ones, keep their own
			// color; all others take EffectColor.
			if (!item.name.Contains("!setColor"))
			{
				if (item.gameObject.activeSelf)
				{
					var main = item.main;
					main.startColor = EffectColor;
				}
			}
		}
		// The effect is parented to the virus's parent, so destroying the virus does not remove
		// it.
		node.transform.SetParent(transform.parent);
		node.transform.position = transform.position;
		if (setScale)
		{
			node.transform.localScale = SizeLevelNode.localScale;
		}
		node.gameObject.SetActive(true);
		return node;
	}

	public void Recover(ulong v)
	{

	}

	public void Split()
	{
		// The coroutine runs on GameManager, so it is not owned by the object it destroys.
		SingleMono<GameManager>.Instance.StartCoroutine(SpliteProcess());
	}

	internal int spliteCount = 2;
	internal bool spliteEndDestroy = true;
	internal bool dropEndDestroy = true;
	IEnumerator SpliteProcess()
	{
		for (int i = 0; i < spliteCount; i++)
		{
			var node = Instantiate(prefab);
			node.transform.SetParent(SingleMono<Creater>.Instance.transform);
			// Children are registered before this virus is removed, so the live list never empties
			// during a split.
			SingleMono<Creater>.Instance.VirusBorn(node);
			node.transform.position = transform.position;
			node.transform.rotation = Quaternion.Euler(Vector3.forward * UnityEngine.Random.Range(1, 360));
			int pDir = 0;
			// The first child heads left and the second right; any further child gets a random
			// side. All children start moving upward.
			if (i == 0)
			{
				pDir = -1;
			}
			else if (i == 1)
			{
				pDir = 1;
			}
			node.InitMoveDir(pDir, false);
			// Each child gets half the parent's MaxHP rounded up (25 gives 13) and half of its
			// drops, and its SizeLevel is one lower.
			node.Hp = node.MaxHP
				= (ulong)Mathf.Ceil((float)MaxHP / 2);
			node.DropMoney = (ulong)Mathf.Ceil((float)DropMoney / 2);
			node.DropEffectCount = Mathf.CeilToInt(DropEffectCount / 2f);
			node.SizeLevel = SizeLevel - 1;
			// Children spawn inside the area, so they count as inside without crossing the top
			// wall.
			node.inGameArea = true;
			node.gameObject.SetActive(true);
		}
		onSpliteEnd?.Invoke();
		if (spliteEndDestroy)
		{
			Destroy(gameObject);
		}
		SingleMono<Creater>.Instance.VirusDeath(this);
		yield return null;
	}
	public Action onSpliteEnd;
	public Action onDropEnd;
	private void Drop()
	{
		// Handlers run before the destroy check; VirusBoom clears dropEndDestroy so that it can
		// remove the object itself.
		onDropEnd?.Invoke();
		if (dropEndDestroy)
		{
			Destroy(gameObject);
		}
		SingleMono<Creater>.Instance.VirusDeath(this);
	}
}
