/*
 * Runs one level's enemy spawning. LevelBegin builds the prefab pool for the current level and
 * sets the HP budget. LevelProcess then keeps starting CreateVirusWave until the budget is almost
 * spent, and every fifth level also gets a boss from CreateBoss. levelLeft.y holds the level total
 * and levelLeft.x what remains; VirusCommon.Damage lowers x through VirusGotDamage. VirusBorn and
 * VirusDeath keep virusesLive matched to the field, so the process can tell when the level is
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Creater : SingleMono<Creater>
{
	public int HardLevel;


	/// <summary>
	/// Holds a Resources path and loads the prefab on first access, then caches it.
	/// </summary>
	public class VirusAutoLoadStr
	{
		public string path;
		VirusCommon prefab;
		public VirusCommon Prefab
		{
			get
			{
				if (prefab == null)
				{
					prefab = Resources.Load<VirusCommon>(path);
				}
				return prefab;
			}
		}
	}

	/// <summary>
	/// Pool built by LevelBegin. The last entry is kept for the boss and the others are used for
	/// normal spawns (see CreateIns).
	/// </summary>
	public List<VirusCommon> virusesUse;
	/// <summary>
	/// When this list is non-empty, it replaces the pool for both normal and boss spawns.
	/// </summary>
	public List<VirusCommon> virusesUseTest;

	/// <summary>
	/// Levels per pool step and per boss: levels 1-5 share pool index 0, and bosses appear on
	/// levels 5, 10, 15 and so on.
	/// </summary>
	int changeEveryLv = 5;
	float clearTimeDelta = 10;

	/// <summary>
	/// x is the HP still to be dealt this level and y is the level total; LevelBegin sets both.
	/// </summary>
	public Vector2 levelLeft;

	public List<VirusCommon> virusesLive;
	private Coroutine CreateBoss_ins;
	int layerIndex;

	public override SingleMode singleMode => SingleMode.Delete_New;
	public void LevelBegin()
	{
		Debug.Log("LevelBegin(Creater)");
		// Example: level 12 with changeEveryLv 5 gives (12-1)/5 = 2.
		int virusIndex = (SingleMono<GameManager>.Instance.saveData.curLevel - 1) / changeEveryLv;

		var virusP = SingletonConfigInResource<GameConfig>.Instance.virusPaths;
		this.virusesUse.Clear();
		Resources.UnloadUnusedAssets();
		// Maps a pool index to a path. -1 always wraps to the last path. Lower negatives wrap only
		// when allowNegative is set; otherwise nothing is added.
		VirusAutoLoadStr RuleAuto(int index, bool allowNegative)
		{
			if (index < 0)
			{
				if (allowNegative || index >= -1)
				{
					return new VirusAutoLoadStr { path = virusP[virusP.Length + index] };
				}
				else
				{
					return null;
				}
			}
			else
			{
				return new VirusAutoLoadStr { path = virusP[index] };
			}
		}

		var allowNegative_ = virusIndex >= virusP.Length;
		Action<int> addVirus = index =>
		{
			if (index >= virusP.Length)
			{
				index = index % virusP.Length;
			}
			var k = RuleAuto(index, allowNegative_);
			if (k != null)
			{
				this.virusesUse.Add(k.Prefab);
			}
		};
		// Example with 6 paths at level 1 (index 0): adds 0, then -1 (the last path), skips -2 and
		// -3, then adds 1, giving [p0, p5, p1]. Normal spawns use p0 and p5, and the boss uses p1.
		// At level 12 (index 2) it adds 2, 1, 0, p5 and 3, so index 3 becomes the boss.
		addVirus(virusIndex);
		addVirus(virusIndex - 1);
		addVirus(virusIndex - 2);
		addVirus(virusIndex - 3);

		addVirus(virusIndex + 1);

		var saveData = SingleMono<GameManager>.Instance.saveData;
		var levelHPPara = SingletonConfigInResource<GameConfig>.Instance.levelDataSet[saveData.curLevel - 1].hpPara;
		var playerForce = SingleMono<Player>.Instance.FireDamage * (ulong)SingleMono<Player>.Instance.FireSpeed;
		// The total grows with the player's damage times fire speed and with the level number,
		// plus a flat level*100*hpPara2 term; HardLvOffsetHP then scales the result.
		var levelHPCount = (levelHPPara * playerForce) * saveData.curLevel + (saveData.curLevel * 100 * SingletonConfigInResource<GameConfig>.Instance.levelDataSet[saveData.curLevel - 1].hpPara2);
		this.levelLeft.x = this.levelLeft.y = levelHPCount * SingleMono<GameManager>.Instance.saveData.HardLvOffsetHP;
		StartCoroutine(LevelProcess());
	}

	public void LevelEnd()
	{
		StopAllCoroutines();
		virusesLive.Clear();
		// The first six children are kept; every later child, such as spawned viruses, is
		// destroyed.
		for (int i = transform.childCount - 1; i >= 6; i--)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
	}

	IEnumerator LevelProcess()
	{
		while (levelLeft.x > 2)
		{
			// A wave starts only when the field is empty, or when it holds at most two viruses
			// whose size levels add up to at most 2.
			if (virusesLive.Count < 1 || virusesLive.Count <= 2 && virusesLive.Sum(q => q.SizeLevel) <= 2)
			{
				// MaxHP times SizeLevel of the live viruses estimates the HP already on the field,
				// so no wave is made when that already covers what remains.
				if (levelLeft.x - virusesLive.Sum(q => (float)q.MaxHP * q.SizeLevel) > 0)
				{
					yield return StartCoroutine(CreateVirusWave());
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		Debug.Log("Create Finish");
		// Once spawning stops, the level ends only when no live virus remains and no boss
		// coroutine handle is held.
		while (virusesLive.Count > 0 || CreateBoss_ins != null)
		{
			yield return null;
		}
		Debug.Log("Mission Finish");
		SingleMono<GamePlayingWindow>.Instance.FreshLevelProcess(0);
		yield return 10;
		SingleMono<GameManager>.Instance.GamePass();
	}

	[ContextMenu("TestBoss")]
	public void TestBoss()
	{
		CreateBoss_ins = StartCoroutine(CreateBoss());
	}

	private IEnumerator CreateBoss()
	{
		var s = SingleMono<GameManager>.Instance.saveData;
		var canGenBoss = s.curLevel % changeEveryLv == 0;
		if (!canGenBoss)
		{
			yield break;
		}
		SingleMono<GamePlayingWindow>.Instance.ShowGameInfo("巨大水果来袭", 3);
		yield return new WaitForSeconds(3);
		var node = CreateIns(true
			);
		node.SizeLevel = 5;
		// The boss gets 10% of the level total; for example, a total of 5000 gives 500.
		node.Hp = node.MaxHP = (ulong)(this.levelLeft.y * 0.1f);
		var area = SingleMono<GameArea>.Instance;
		node.transform.position = Vector3.Lerp(area.insVirusRangeA, area.insVirusRangeB, 0.5f);
		node.gameObject.SetActive(true);
		// Adding the boss to virusesLive makes LevelProcess wait for its death. Clearing the
		// handle then releases the boss wait.
		VirusBorn(node);
		CreateBoss_ins = null;
	}

	IEnumerator CreateVirusWave()
	{
		ulong totalHP;
		// While more than half of the total remains, each wave carries a third of the total. After
		// that, a wave takes everything left and also starts a boss attempt.
		if (levelLeft.x / levelLeft.y > 0.5f)
		{
			totalHP = (ulong)Mathf.Ceil(levelLeft.y / 3);
		}
		else
		{
			totalHP = (ulong)levelLeft.x;
			CreateBoss_ins = StartCoroutine(CreateBoss());
		}

		// Create subtracts each virus's size level (1-4) from this budget, so a wave reaches at
		// least 17 points, which takes 5 to 17 viruses.
		int leftSizeScore = 17;
		var insAll = new List<VirusCommon>(20);
		while (leftSizeScore > 0)
		{
			insAll.Add(Create(ref leftSizeScore));
			yield return null;
		}
		virusesLive.AddRange(insAll);

		// The wave HP is split at count-1 sorted random cut points. For example, totalHP 100 with
		// cuts 30 and 70 gives parts 30, 40 and 30; a zero-width part becomes 1.
		var cuts = new List<ulong>(insAll.Count);
		for (int i = 0; i < insAll.Count - 1; i++)
		{
			var cut = (ulong)UnityEngine.Random.Range(0f, (float)totalHP);
			cuts.Add(cut);
		}
		cuts.Sort();

		var hpCollectR = new List<ulong>(insAll.Count);
		for (int i = 0; i < insAll.Count; i++)
		{
			ulong prev = i - 1 >= 0 ? cuts[i - 1] : 0;
			ulong part = (i < cuts.Count ? cuts[i] : totalHP) - prev;
			hpCollectR.Add(part > 0 ? part : 1);
		}

		int levelTotalCoinEffect = SingletonConfigInResource<GameConfig>.Instance.levelDataSet[SingleMono<GameManager>.Instance.saveData.curLevel - 1].coinDropCountEffect;
		for (int i = 0; i < insAll.Count; i++)
		{
			var virus = insAll[i];
			if (virus == null)
			{
				continue;
			}
			var hpPart = hpCollectR[i];
			// p is the part's share of the level total, and money and coin effects follow it,
			// divided by size. Example: a part of 30 out of 300, with 1000 money and size 4, gives
			// 100/4 = 25.
			var p = (float)hpPart / levelLeft.y;
			virus.DropMoney = (ulong)(Mathf.Ceil(p * (float)SingleMono<GameManager>.Instance.moneyTotalCurLevel) / virus.SizeLevel);
			virus.DropEffectCount = (int)(Mathf.Ceil(p * levelTotalCoinEffect) / virus.SizeLevel);
			// Each virus's HP is its part divided by its size level, rounded up, with a minimum of
			// 1.
			var hp = (ulong)Mathf.Ceil((float)hpPart / virus.SizeLevel);
			if (hp < 1)
			{
				hp = 1;
			}
			virus.Hp = virus.MaxHP = hp;
			virus.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}
	}

	[ContextMenu("Create")]
	public VirusCommon Create(ref int leftSizeScore)
	{
		var node = CreateIns();
		// The integer Random.Range excludes its upper bound, so sizes run from 1 to 4.
		node.SizeLevel = UnityEngine.Random.Range(1, 5);
		leftSizeScore -= node.SizeLevel;
		var area = SingleMono<GameArea>.Instance;
		node.transform.position = Vector3.Lerp(area.insVirusRangeA, area.insVirusRangeB, UnityEngine.Random.Range(0f, 1f));
		// The virus stays inactive until CreateVirusWave assigns its HP.
		node.gameObject.SetActive(false);
		return node;
	}

	public VirusCommon CreateIns(bool boss = false)
	{
		if ((virusesUseTest == null || virusesUseTest.Count == 0) && boss)
		{
			// With no test list, the boss is always the pool's last entry.
			var bossNode = Instantiate(virusesUse.Last());
			bossNode.transform.SetParent(transform);
			return bossNode;
		}
		// Normal spawns pick uniformly from the test list, or else from every pool entry except
		// the last.
		var list = virusesUseTest != null && virusesUseTest.Count > 0 ? virusesUseTest : virusesUse.GetRange(0, virusesUse.Count - 1);
		var node = Instantiate(list[UnityEngine.Random.Range(0, list.Count)]);
		node.transform.SetParent(transform);
		return node;
	}

	internal void VirusBorn(VirusCommon virus)
	{
		virusesLive.Add(virus);
	}

	internal void VirusDeath(VirusCommon virus)
	{
		virusesLive.Remove(virus);
	}

	internal void VirusGotDamage(ulong v)
	{
		levelLeft.x -= v;
		var p = levelLeft.x / levelLeft.y;
		// The progress bar is clamped to at least 1% for display.
		if (p < 0.01f)
		{
			p = 0.01f;
		}
		SingleMono<GamePlayingWindow>.Instance.FreshLevelProcess(p);
	}

	public int GetLayerAuto()
	{
		// Sorting orders cycle 1 to 500 and then restart at 0, so later spawns draw on top until
		// the wrap.
		layerIndex++;
		if (layerIndex > 500)
		{
			layerIndex = 0;
		}
		return layerIndex;
	}
}
