/*
 * Describes one piece of effect text together with the attack and defense details needed to label
 * it. Equality compares the attack, hostility, post-format and resolved DefenseUsed, but not the
 * text, so StatBlockUtils can group equal effects and join their texts. ConsiderSecondary and
 * DefenseUsed decide whether the affliction defense or the primary defense applies.
 */
namespace Game
{
    using Game.GameData;
    using Onyx;
    using System;

    public struct StringEffect : IEquatable<StringEffect>
    {
        public Game.GameData.AttackBaseGameData Attack;
        public string Effect;
        public bool Hostile;
        public bool Secondary;
        /// <summary>
        /// Makes IsPrimaryAttackDefended true even without any defense type.
        /// </summary>
        public bool IsPrimaryAttackWeaponAttack;
        public Game.GameData.DefenseType OverrideDefenseType;
        public Game.GameData.DefenseType OverrideAfflictionDefenseType;
        public float AccuracyBonus;
        /// <summary>
        /// Pattern applied to the joined text; "{0}" leaves it unchanged.
        /// </summary>
        public string EffectPostFormat;
        /// <summary>
        /// Defaults to hostile and not secondary, with no attack.
        /// </summary>
        public StringEffect(string effect) : this(effect, null, true)
        {
        }

        public StringEffect(string effect, Game.GameData.AttackBaseGameData attack) : this(effect, attack, true)
        {
        }

        /// <summary>
        /// Reads attack.AttackData, so attack must not be null.
        /// </summary>
        public StringEffect(string effect, AttackBase attack) : this(effect, attack.AttackData, true)
        {
        }

        public StringEffect(string effect, Game.GameData.DefenseType overrideDefense, Game.GameData.DefenseType overrideAfflictionDefence, float accuracyBonus, bool hostile, bool secondary) : this(effect, null, hostile, secondary)
        {
            // DefenseType.Count is stored as None, so Count also means no override.
            this.OverrideDefenseType = (overrideDefense != Game.GameData.DefenseType.Count) ? overrideDefense : Game.GameData.DefenseType.None;
            this.OverrideAfflictionDefenseType = (overrideAfflictionDefence != Game.GameData.DefenseType.Count) ? overrideAfflictionDefence : Game.GameData.DefenseType.None;
            this.AccuracyBonus = accuracyBonus;
        }

        public StringEffect(string effect, Game.GameData.AttackBaseGameData attack, bool hostile) : this(effect, attack, hostile, false)
        {
        }

        public StringEffect(string effect, Game.GameData.AttackBaseGameData attack, bool hostile, bool secondary)
        {
            this.Effect = effect;
            this.Attack = attack;
            this.Hostile = hostile;
            this.Secondary = secondary;
            this.IsPrimaryAttackWeaponAttack = false;
            this.OverrideDefenseType = Game.GameData.DefenseType.None;
            this.OverrideAfflictionDefenseType = Game.GameData.DefenseType.None;
            this.AccuracyBonus = 0f;
            this.EffectPostFormat = "{0}";
        }

        public override bool Equals(object obj) => 
            ((obj is StringEffect) && this.Equals((StringEffect) obj));

        public static bool operator !=(StringEffect a, StringEffect b) => 
            !a.Equals(b);

        /// <summary>
        /// The 13 is added only when ConsiderSecondary holds; every effect without an attack hashes
        /// to 0.
        /// </summary>
        public override int GetHashCode() => 
            ((this.Attack == null) ? 0 : (this.Attack.GetHashCode() + (this.ConsiderSecondary ? 13 : 0)));

        public override string ToString() => 
            this.Effect;

        /// <summary>
        /// The Effect text is not compared.
        /// </summary>
        public bool Equals(StringEffect other) => 
            ((this.EffectPostFormat == other.EffectPostFormat) && ((other.DefenseUsed == this.DefenseUsed) && ((other.Attack == this.Attack) && (other.Hostile == this.Hostile))));

        public static bool operator ==(StringEffect a, StringEffect b) => 
            a.Equals(b);

        /// <summary>
        /// Secondary only counts when some affliction defense exists, from the attack or the
        /// override; otherwise the effect is treated as primary.
        /// </summary>
        public bool ConsiderSecondary =>
            (this.Secondary && (((this.Attack != null) && (this.Attack.AfflictionsDefendedBy != Game.GameData.DefenseType.None)) || (this.OverrideAfflictionDefenseType != Game.GameData.DefenseType.None)));

        public bool IsPrimaryAttackDefended =>
            ((!DataObject.IsNullOrEmpty(this.Attack) && (this.Attack.DefendedBy != Game.GameData.DefenseType.None)) || ((this.OverrideDefenseType != Game.GameData.DefenseType.None) || this.IsPrimaryAttackWeaponAttack));

        public Game.GameData.DefenseType DefenseUsed
        {
            get
            {
                // A secondary effect with an affliction override returns that override. A primary
                // effect, or one with no affliction defense, falls through to the primary
                // override, then the attack's DefendedBy, and otherwise None.
                Game.GameData.DefenseType afflictionsDefendedBy = (this.OverrideAfflictionDefenseType == Game.GameData.DefenseType.None) ? ((this.Attack == null) ? Game.GameData.DefenseType.None : this.Attack.AfflictionsDefendedBy) : this.OverrideAfflictionDefenseType;
                if (this.ConsiderSecondary && (afflictionsDefendedBy != Game.GameData.DefenseType.None))
                {
                    return afflictionsDefendedBy;
                }
                return ((this.OverrideDefenseType == Game.GameData.DefenseType.None) ? ((this.Attack == null) ? Game.GameData.DefenseType.None : this.Attack.DefendedBy) : this.OverrideDefenseType);
            }
        }
    }
}
