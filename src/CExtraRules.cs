/*
 * Match rule toggles are kept as one bit mask: RulesDict reads and writes bits of
 * CExtraRules.Rules, and CExtraRules wraps a RulesDict and can copy it. CExclusiveRules holds
 * groups of rules and returns every rule grouped with a given one, and CExtraRuleDescription pairs
 * a rule with a display name, text and icon.
 */
using System.Collections.Generic;
using System;
using GartaLio;

[System.Serializable]
public class RulesDict
{
    [EnumFlags]
    public CExtraRules.Rules rulesMask;

    public void Add(CExtraRules.Rules aKey, bool aValue)
    {
        Set(aKey, aValue);
    }

    public bool Get(CExtraRules.Rules aKey)
    {
        // Any shared bit counts, so a combined key like FriendlyFire | Slow reads true when either
        // rule is on.
        return (rulesMask & aKey) != 0;
    }

    public void Set(CExtraRules.Rules aKey, bool aValue)
    {
        if (aValue)
        {
            rulesMask |= aKey;
        }
        else
        {
            // Clearing masks with the complement, so Set(Slow, false) on mask 5 (FriendlyFire and
            // Slow) leaves 1.
            rulesMask &= ~aKey;
        }
    }
}

[System.Serializable]
public class CExtraRules
{
    public RulesDict rules = new RulesDict();

    /// <summary>
    /// Each member is its own bit, 26 in all from 1 up to 1 &lt;&lt; 25, so every rule fits in the
    /// default int mask.
    /// </summary>
    [Flags]
    public enum Rules
    {
        FriendlyFire = 1 << 0,
        MoonGravity = 1 << 1,
        Slow = 1 << 2,
        SloMo = 1 << 3,
        Fast = 1 << 4,
        Turbo = 1 << 5,
        JelloShields = 1 << 6,
        Reckless = 1 << 7,
        HalfRespawnTime = 1 << 8,
        DoubleRespawnTime = 1 << 9,
        OppositeLaunch = 1 << 10,
        MeleeMode = 1 << 11,
        OneHitKill = 1 << 12,
        HalfThrowSpeed = 1 << 13,
        DoubleThrowSpeed = 1 << 14,
        ItemTimeLimit = 1 << 15,
        ItemLimitExplode = 1 << 16,
        AutoChargeItem = 1 << 17,
        NoPause = 1 << 18,
        HalfShieldTime = 1 << 19,
        DoubleShieldTime = 1 << 20,
        Recoil = 1 << 21,
        PlayerSpriteOff = 1 << 22,
        PlayerInvisible = 1 << 23,
        Berserk = 1 << 24,
        HeavyBlood = 1 << 25,
    };

    public CExtraRules()
    {
        rules = new RulesDict();
        // Setting every listed rule to false leaves the new mask at 0, with all rules off.
        CExtraRules.Rules[] enumValues = CEnumUtils.GetValues<CExtraRules.Rules>();
        for (int i = 0; i < enumValues.Length; ++i)
        {
            rules.Add(enumValues[i], false);
        }
    }

    public CExtraRules Copy()
    {
        // The copy's constructor makes its own RulesDict and only the mask value is assigned into
        // it, so later changes to either object stay separate.
        return new CExtraRules()
        {
            rules = { rulesMask = this.rules.rulesMask }
        };
    }
}

[System.Serializable]
public class CExclusiveRules
{
    [UnityEngine.SerializeField]
    private ExclusiveGroup[] _list;

    [System.Serializable]
    public class ExclusiveGroup
    {
        public CExtraRules.Rules[] exceptions;
    }

    /// <summary>
    /// Returns all rules of every group that contains aRule, aRule included, and a rule in no group
    /// gives an empty array. A group is appended once for each time it lists aRule, so duplicates
    /// are possible.
    /// </summary>
    public CExtraRules.Rules[] GetExceptions(CExtraRules.Rules aRule)
    {
        List<CExtraRules.Rules> exceptions = new List<CExtraRules.Rules>();
        for (int i = 0; i < _list.Length; i++)
        {
            ExclusiveGroup group = _list[i];
            for (int j = 0; j < group.exceptions.Length; j++)
            {
                if (group.exceptions[j] == aRule)
                {
                    exceptions.AddRange(group.exceptions);
                }
            }
        }

        return exceptions.ToArray();
    }
}

[System.Serializable]
public class CExtraRuleDescription
{
    public string name;
    public CExtraRules.Rules rule;
    public string description;
    public UnityEngine.Sprite icon;
}
