/*
 * Config asset listing secondary weapons, each with a name, an unlock level, two parameter names
 * and per-star arrays of parameter values and next-upgrade costs. GameManager.GameBegin looks up
 * the selected weapon in devStars by name.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "GameConfigWeapon2")]
public class GameConfigWeapon2 : SingletonConfigInResource<GameConfigWeapon2>
{
    [System.Serializable]
    public class DevStar
    {
        public float [] paraA;
        public float [] paraB;
        public ulong paraANextCost;
        public ulong paraBNextCost;
    }
    [System.Serializable]
    public class Weapon2Str
    {
        public string weaponName;
        public int unlockLevel;
        public string paraNameA;
        public string paraNameB;
        public DevStar [] devStar;
    }
    public List<Weapon2Str> devStars;
}
