/*
 * ScriptableObject asset, made from the editor's Create menu and reached as a singleton through
 * its base class, that holds the game's tunable values: virus visuals and sizes, per-level data,
 * upgrade costs, tool item drops, energy, idle money, shake, sound volumes and cooldowns, and
 * difficulty offset bounds. The nested serializable classes are row types edited as arrays in the
 * inspector. MaxEnergy is the only computed member, and it reads the current level from the saved
 * data.
 */
using UnityEngine;
using System.Linq;
[CreateAssetMenu(menuName = "GameConfig")]
public class GameConfig : SingletonConfigInResource<GameConfig>
{
    [System.Serializable]
    public class VirusConfigStr
    {
        public string showName;
        public string showInfo;
        public Sprite img;
    }
    [System.Serializable]
    public class VirusSetStr
    {
        public float scale = 1;
        public float cost = 1;
        public float speedP = 1;
    }
    [System.Serializable]
    public class ColorHpStr
    {
        public Color color;
        public float playerFireForceP = 1;
    }
    [System.Serializable]
    public class LevelSetStr
    {
        public float hpPara;
        public float hpPara2;
        public int coinDropCount;
        public int coinDropCountEffect;
    }
    [System.Serializable]
    public class DevelopStr
    {
        public int fireSpeed;
        public ulong fireSpeedNextCost;
        public ulong fireDamage;
        public ulong fireDamageNextCost;
        public ulong coinValue;
        public ulong coinValueNextCost;
        public ulong coinValue2;
        public ulong coinValueNextCost2;
    }
    [System.Serializable]
    public class ToolItemConfigStr
    {
        public ToolItem toolItem;
        public int beginLevel;
    }
    [System.Serializable]
    public class EnergyStr
    {
        public int level;
        public int maxEnergy;
    }

    [System.Serializable]
    public class VoiceCdStr
    {
        public AudioClip clip;
        public float cdTime;
    }
    [Header("Virus")]
    public VirusConfigStr[] virusConfigStrs;
    public string[] virusPaths;
    public float virusBaseSpeed = 1;
    public VirusSetStr[] virusSizeLevels;
    public float virusShrinkDuring = 0.1f;
    public float virusShrinkDuring2 = 0.1f;
    public float virusShrinkRange = 1;
    public float virusBeHitSlowDuring = 0.2f;
    public float virusBeHitSlowValue = 0.4f;
    public float virusFallSpeed = 0.5f;
    public ColorHpStr[] colorHpStrs;
    [Header("LevelDatasFromExcel")]
    public LevelSetStr[] levelDataSet;
    /// <summary>
    /// Indexed by an upgrade level minus one: GameBegin reads developDataSet[dLv_coinValue -
    /// 1].coinValue.
    /// </summary>
    public DevelopStr[] developDataSet;

    [Header("ToolItem")]
    public ToolItemConfigStr[] toolItems;
    public float toolItemChance;
    public float toolItemDoubleChance;
    public float toolItemRemindAfter;
    public float toolItemDisappearAfterRemind;
    public int toolItem_maxLevelDrop = 15;
    [Header("Energy")]
    public int playGameCost = 5;
    /// <summary>
    /// Energy gained per minute: offline minutes are multiplied by it, and one energy is added
    /// every 1 / minuteRecover minutes, so 0.2 means one energy per 5 minutes.
    /// </summary>
    public float minuteRecover = 0.2f;
    public EnergyStr[] energyLevelInfo;
    [Header("TimeMoney")]
    public float timeMoney_everySecondGotOne = 10;
    public int timeMoney_maxHour = 24;
    [Header("Shock")]
    public float Shock_during = 1.5f;

    /// <summary>
    /// Per-axis strength passed to DOShakePosition by GameArea.Shock.
    /// </summary>
    public Vector3 Shock_strength;
    public Vector3 Shock_strengthBac;
    public int Shock_force = 10;
    [Header("Voice")]
    [Range(0f, 1f)]
    public float Voice_bulletHit;
    [Range(0f, 1f)]
    public float Voice_virusDeath;
    [Range(0f, 1f)]
    public float Voice_gotToolItem;
    [Range(0f, 1f)]
    public float Voice_roleDeath;
    [Range(0f, 1f)]
    public float Voice_click;
    [Range(0f, 1f)]
    public float Voice_coinCollect;
    [Range(0f, 1f)]
    public float Voice_coinReward;

    public AudioClip Voice_coinCollectClip;
    public AudioClip Voice_coinRewardClip;

    /// <summary>
    /// Looked up by clip in GameManager.PlayAudioClipOneShot; a listed clip is skipped until cdTime
    /// seconds have passed since its last play, and unlisted clips have no cooldown.
    /// </summary>
    public VoiceCdStr[] Voice_cdSet;

    [Header("HardLevelOffset")]
    public float HardLevelOffset_passLevelAdd;
    public float HardLevelOffset_failReduce;
    /// <summary>
    /// SaveData2.HardLvOffsetHP clamps every assigned value into x..y.
    /// </summary>
    public Vector2 HardLevelOffset_Range = new Vector2(0.8f, 2f);
    [Header("UIAni")]
    public float playerUIMoveSpeed = 1;
    [Header("WeaponLevelMax")]
    public int weaponLevelMax = 150;
    public int MaxEnergy
    {
        get
        {
            var curLv = SingleMono<GameManager>.Instance.saveData.curLevel;
            // Takes the last row in array order whose level is below the current level, so rows
            // must ascend by level; rows at 0, 10 and 20 with curLevel 15 give the row for 10.
            // Enumerable.Last throws InvalidOperationException when no row qualifies.
            return energyLevelInfo.Last((q)=>q.level< curLv).maxEnergy;
        }
    }
}
