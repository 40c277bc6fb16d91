using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Handles calculating the components of a final value by adjusting some base value.
    /// Multiplication functions by converting the input multiplier into steps, 
    /// where each step is a power of a relative component of the original multiplier. 
    /// Since all multiplications are converted into steps and added together, 
    /// any operation we want to perform after adding all steps together must have its own value stored.
    /// </summary>
    public struct AdjustedValue
    {
        public float BaseValue { get; set; }
        float m_hiddenMultiplierAdd;
        float m_addBaseValueBonus;
        float m_multiplyBaseValueSteps;
        float m_addPreMultiplyBonus;
        float m_multiplySteps;
        float m_additiveBonus;
        float m_multiplyPostAddSteps;
        float m_addPostMultiplyBonus;
        
        public bool TreatAsInt;

        /// <summary>
        /// If true, flips the inputs arguments for any multiplications done on this value.
        /// e.g. A 0.5x penalty becomes a 2x bonus.
        /// </summary>
        public bool InvertIncomingMultipliers;

        public float Value
        {
            get
            {
                return AdjustValue(BaseValue);
            }
        }

        public AdjustedValue(int baseValue)
        {
            this.TreatAsInt = true;
            this.InvertIncomingMultipliers = false;
            this.BaseValue = baseValue;
            this.m_hiddenMultiplierAdd = 0;
            this.m_addBaseValueBonus = 0;
            this.m_multiplyBaseValueSteps = 0;
            this.m_addPreMultiplyBonus = 0;
            this.m_multiplySteps = 0;
            this.m_additiveBonus = 0;
            this.m_multiplyPostAddSteps = 0;
            this.m_addPostMultiplyBonus = 0;
        }

        public AdjustedValue(float baseValue)
        {
            this.TreatAsInt = false;
            this.InvertIncomingMultipliers = false;
            this.BaseValue = baseValue;
            this.m_hiddenMultiplierAdd = 0;
            this.m_addBaseValueBonus = 0;
            this.m_multiplyBaseValueSteps = 0;
            this.m_addPreMultiplyBonus = 0;
            this.m_multiplySteps = 0;
            this.m_additiveBonus = 0;
            this.m_multiplyPostAddSteps = 0;
            this.m_addPostMultiplyBonus = 0;
        }

        public float AdjustValue(float value)
        {
            value *= HiddenMultiplier;

            if (TreatAsInt)
            {
                value += Mathf.Floor(m_addBaseValueBonus * HiddenMultiplier);
                value = Mathf.Floor(value * Onyx.Math.StepsToMultiplier(m_multiplyBaseValueSteps));
                value += Mathf.Floor(m_addPreMultiplyBonus * HiddenMultiplier);
                value = Mathf.Floor(value * Onyx.Math.StepsToMultiplier(m_multiplySteps));
                value += Mathf.Floor(m_additiveBonus * HiddenMultiplier);
                value = Mathf.Floor(value * Onyx.Math.StepsToMultiplier(m_multiplyPostAddSteps));
                value += Mathf.Floor(m_addPostMultiplyBonus * HiddenMultiplier);
            }
            else
            {
                value += m_addBaseValueBonus * HiddenMultiplier;
                value *= Onyx.Math.StepsToMultiplier(m_multiplyBaseValueSteps);
                value += m_addPreMultiplyBonus * HiddenMultiplier;
                value *= Onyx.Math.StepsToMultiplier(m_multiplySteps);
                value += m_additiveBonus * HiddenMultiplier;
                value *= Onyx.Math.StepsToMultiplier(m_multiplyPostAddSteps);
                value += m_addPostMultiplyBonus * HiddenMultiplier;
            }

            return value;
        }

        /// <summary>
        /// Hides the true base value by adding it as a blank multiplier before other bonuses are applied.
        /// Hide = Base + Hidden.
        /// </summary>
        public float HiddenMultiplier
        {
            get { return m_hiddenMultiplierAdd + 1; }
            set { m_hiddenMultiplierAdd = value - 1; }
        }

        /// <summary>
        /// Adds a flat amount to the final sum.
        /// Total = ((base) * multipliers...) + @add
        /// </summary>
        public AdjustedValue Add(float add)
        {
            return Add(add, StatBreakdown.AdditiveStage.Add);
        }
        public AdjustedValue Add(float add, StatBreakdown.AdditiveStage stage)
        {
            if(TreatAsInt)
            {
                add = Mathf.Floor(add);
            }
            switch (stage)
            {
                case StatBreakdown.AdditiveStage.AddBaseValue: m_addBaseValueBonus += add; break;
                case StatBreakdown.AdditiveStage.AddPreMultiply: m_addPreMultiplyBonus += add; break;
                case StatBreakdown.AdditiveStage.Add: m_additiveBonus += add; break;
                case StatBreakdown.AdditiveStage.AddPostMultiply: m_addPostMultiplyBonus += add; break;
                default: throw new NotImplementedException();
            }

            return this;
        }

        /// <summary>
        /// Multiplies the value by the given multiplier.  This is accomplished by multiplying any flat multiplications
        /// by the given multiplier, then adding the given multiplier (expressed as steps) to the final step adjustments.
        /// 
        /// e.g. 
        /// a = 2; a *= 1.5; a = 3
        /// a += 5; a = 8
        /// a *= 1.5; a = 12
        /// 
        /// </summary>
        public AdjustedValue Multiply(float mult)
        {
            return Multiply(mult, StatBreakdown.MultiplyStage.Multiply);
        }

        /// <summary>
        /// Adds all the data from the given adjustment into this adjustment.
        /// Useful if you calculate several multiplication steps and then any number of additive steps
        /// afterwards.
        /// </summary>
        /// <param name="adjustment"></param>
        public void MergeFrom(AdjustedValue adjustment)
        {
            m_addBaseValueBonus += adjustment.m_addBaseValueBonus;
            m_multiplyBaseValueSteps += adjustment.m_multiplyBaseValueSteps;
            m_addPreMultiplyBonus += adjustment.m_addPreMultiplyBonus;
            m_multiplySteps += adjustment.m_multiplySteps;
            m_additiveBonus += adjustment.m_additiveBonus;
            m_multiplyPostAddSteps += adjustment.m_multiplyPostAddSteps;
            m_addPostMultiplyBonus += adjustment.m_addPostMultiplyBonus;
        }

        public AdjustedValue Multiply(float mult, StatBreakdown.MultiplyStage stage)
        {
            if (InvertIncomingMultipliers)
            {
                mult = 1 / mult;
            }
            
            switch (stage)
            {
                case StatBreakdown.MultiplyStage.MultiplyBaseValue: m_multiplyBaseValueSteps += Onyx.Math.MultiplierToSteps(mult); break;
                case StatBreakdown.MultiplyStage.Multiply: m_multiplySteps += Onyx.Math.MultiplierToSteps(mult); break;
                case StatBreakdown.MultiplyStage.MultiplyPostAdd: m_multiplyPostAddSteps += Onyx.Math.MultiplierToSteps(mult); break;
                default: throw new NotImplementedException();
            }

            return this;
        }

        public static AdjustedValue operator+ (AdjustedValue a, float b)
        {
            return a.Add(b);
        }

        public static AdjustedValue operator- (AdjustedValue a, float b)
        {
            return a.Add(-b);
        }

        public static AdjustedValue operator* (AdjustedValue a, float b)
        {
            return a.Multiply(b);
        }

        public static AdjustedValue operator/ (AdjustedValue a, float b)
        {
            return a.Multiply(1f/b);
        }

        // Conversion operators for convenience, feel free to extend this list as needed
        public static implicit operator float (AdjustedValue adjustedValue)
        {
            return adjustedValue.Value;
        }
        public static implicit operator AdjustedValue(float value)
        {
            return new AdjustedValue(value);
        }
        public static implicit operator AdjustedValue(int value)
        {
            return new AdjustedValue(value);
        }


        // Overrides so that it displays nicely in the VS watch window
        public override string ToString ()
        {
            return Value.ToString();
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is AdjustedValue)
            {
                return ((AdjustedValue)obj).Value == Value;
            }
            return false;
        }
    }
}
