/*
 * An int that can also be infinite, for counts with no limit (stack sizes, charges, supplies,
 * spell casts). Infinity absorbs finite additions and subtractions; it is saved as its int value.
 */
using System;
using System.IO;
using System.Text;

namespace Onyx
{
	[Serializable]
	public struct OnyxInt : IPersistentData, IComparable<OnyxInt>, IEquatable<OnyxInt>
	{
		public static readonly Guid TypeID = new Guid("5d9b1c36-6f0e-4c5a-9f3e-1b2a7c4d8e01");
		public const int SaveVersion = 2;

		/// <summary>
		/// Finite values therefore lie strictly between the sentinels; int.MaxValue itself always
		/// reads as positive infinity.
		/// </summary>
		private const int PositiveInfinityValue = int.MaxValue;
		private const int NegativeInfinityValue = int.MinValue;

		public static readonly OnyxInt PositiveInfinity = new OnyxInt(PositiveInfinityValue);
		public static readonly OnyxInt NegativeInfinity = new OnyxInt(NegativeInfinityValue);

		private int m_value;

		public OnyxInt(int value)
		{
			m_value = value;
		}

		public bool IsPositiveInfinity { get { return m_value == PositiveInfinityValue; } }

		public bool IsNegativeInfinity { get { return m_value == NegativeInfinityValue; } }

		public bool IsInfinity { get { return IsPositiveInfinity || IsNegativeInfinity; } }

		public int Value { get { return m_value; } }

		public static implicit operator OnyxInt(int value)
		{
			return new OnyxInt(value);
		}

		/// <summary>
		/// Positive infinity reads as int.MaxValue, negative infinity as int.MinValue.
		/// </summary>
		public static implicit operator int(OnyxInt value)
		{
			return value.m_value;
		}

		public static implicit operator float(OnyxInt value)
		{
			if (value.IsPositiveInfinity)
			{
				return float.PositiveInfinity;
			}
			if (value.IsNegativeInfinity)
			{
				return float.NegativeInfinity;
			}
			return value.m_value;
		}

		/// <summary>
		/// An infinite left operand wins outright, so PositiveInfinity + NegativeInfinity gives
		/// PositiveInfinity. Finite sums go through long, so 2,000,000,000 + 2,000,000,000 =
		/// 4,000,000,000 saturates to PositiveInfinity instead of wrapping.
		/// </summary>
		public static OnyxInt operator +(OnyxInt a, OnyxInt b)
		{
			if (a.IsInfinity)
			{
				return a;
			}
			if (b.IsInfinity)
			{
				return b;
			}
			return Saturate((long)a.m_value + b.m_value);
		}

		public static OnyxInt operator -(OnyxInt a, OnyxInt b)
		{
			if (a.IsInfinity)
			{
				return a;
			}
			if (b.IsInfinity)
			{
				// A finite value minus infinity gives the opposite infinity: 5 - PositiveInfinity
				// = NegativeInfinity.
				return -b;
			}
			return Saturate((long)a.m_value - b.m_value);
		}

		public static OnyxInt operator -(OnyxInt a)
		{
			if (a.IsPositiveInfinity)
			{
				return NegativeInfinity;
			}
			if (a.IsNegativeInfinity)
			{
				return PositiveInfinity;
			}
			// Finite values never reach int.MinValue, so negating them cannot overflow.
			return new OnyxInt(-a.m_value);
		}

		public static OnyxInt operator *(OnyxInt a, OnyxInt b)
		{
			// Zero is checked before infinity, so 0 * PositiveInfinity = 0.
			if (a.m_value == 0 || b.m_value == 0)
			{
				return 0;
			}
			if (a.IsInfinity || b.IsInfinity)
			{
				// The result's sign comes from the operands' signs: -3 * PositiveInfinity gives
				// NegativeInfinity.
				return (a.m_value > 0) == (b.m_value > 0) ? PositiveInfinity : NegativeInfinity;
			}
			return Saturate((long)a.m_value * b.m_value);
		}

		public static OnyxInt operator /(OnyxInt a, OnyxInt b)
		{
			if (a.IsInfinity)
			{
				// Zero counts as positive here: PositiveInfinity / 0 = PositiveInfinity and
				// NegativeInfinity / 0 = NegativeInfinity.
				return (a.m_value > 0) == (b.m_value >= 0) ? PositiveInfinity : NegativeInfinity;
			}
			if (b.IsInfinity)
			{
				return 0;
			}
			// Integer division truncates toward zero (-7 / 2 = -3), and a finite value divided by
			// zero throws DivideByZeroException.
			return new OnyxInt(a.m_value / b.m_value);
		}

		public static OnyxInt operator ++(OnyxInt a)
		{
			// Goes through + so infinity stays put and int.MaxValue - 1 plus one becomes
			// PositiveInfinity.
			return a + 1;
		}

		public static OnyxInt operator --(OnyxInt a)
		{
			return a - 1;
		}

		public static bool operator ==(OnyxInt a, OnyxInt b) { return a.m_value == b.m_value; }
		public static bool operator !=(OnyxInt a, OnyxInt b) { return a.m_value != b.m_value; }
		/// <summary>
		/// Raw comparison orders infinities correctly because the sentinels are the int extremes.
		/// </summary>
		public static bool operator <(OnyxInt a, OnyxInt b) { return a.m_value < b.m_value; }
		public static bool operator >(OnyxInt a, OnyxInt b) { return a.m_value > b.m_value; }
		public static bool operator <=(OnyxInt a, OnyxInt b) { return a.m_value <= b.m_value; }
		public static bool operator >=(OnyxInt a, OnyxInt b) { return a.m_value >= b.m_value; }

		public static OnyxInt Max(OnyxInt a, OnyxInt b)
		{
			// On a tie the first argument is returned.
			return a.m_value >= b.m_value ? a : b;
		}

		public static OnyxInt Min(OnyxInt a, OnyxInt b)
		{
			return a.m_value <= b.m_value ? a : b;
		}

		public static OnyxInt Clamp(OnyxInt value, OnyxInt min, OnyxInt max)
		{
			return Max(min, Min(value, max));
		}

		public static OnyxInt Abs(OnyxInt value)
		{
			// Uses unary minus, so NegativeInfinity becomes PositiveInfinity.
			return value.m_value < 0 ? -value : value;
		}

		/// <summary>
		/// The value times a factor, rounded up; infinity stays infinite.
		/// </summary>
		public OnyxInt MultiplyAndCeil(float factor)
		{
			if (IsInfinity)
			{
				return this;
			}
			// Worked in double: 7 * 1.5 = 10.5 becomes 11, and -7 * 1.5 = -10.5 becomes -10.
			return Saturate((long)System.Math.Ceiling((double)m_value * factor));
		}

		/// <summary>
		/// The value times a factor, rounded down; infinity stays infinite.
		/// </summary>
		public OnyxInt MultiplyAndFloor(float factor)
		{
			if (IsInfinity)
			{
				return this;
			}
			// 7 * 1.5 = 10.5 becomes 10, and -7 * 1.5 = -10.5 becomes -11.
			return Saturate((long)System.Math.Floor((double)m_value * factor));
		}

		/// <summary>
		/// The value as shown to the player, in the current culture.
		/// </summary>
		public string ToStringLocal()
		{
			// Infinities print as ToString's symbol, not as a culture-formatted sentinel number.
			return IsInfinity ? ToString() : m_value.ToString(System.Globalization.CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The value as shown to the player, hidden when the number-hiding challenge is on.
		/// </summary>
		public string ToStringObfuscate()
		{
			return IsInfinity ? ToString() : Game.GuiStringTable.Obfuscate(m_value);
		}

		public string ToStringObfuscate(string format)
		{
			return IsInfinity ? ToString() : Game.GuiStringTable.Obfuscate(m_value, format);
		}

		private static OnyxInt Saturate(long value)
		{
			// A finite result past the int range counts as infinite.
			if (value >= PositiveInfinityValue)
			{
				return PositiveInfinity;
			}
			if (value <= NegativeInfinityValue)
			{
				return NegativeInfinity;
			}
			// The value lies strictly between the sentinels here, so the narrowing cast cannot
			// wrap.
			return new OnyxInt((int)value);
		}

		public int CompareTo(OnyxInt other)
		{
			return m_value.CompareTo(other.m_value);
		}

		public bool Equals(OnyxInt other)
		{
			return m_value == other.m_value;
		}

		public override bool Equals(object obj)
		{
			// A boxed int compares equal to an OnyxInt with the same value, and GetHashCode
			// matches the int's hash.
			if (obj is OnyxInt)
			{
				return Equals((OnyxInt)obj);
			}
			if (obj is int)
			{
				return m_value == (int)obj;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return m_value.GetHashCode();
		}

		public override string ToString()
		{
			if (IsPositiveInfinity)
			{
				return "\u221E";
			}
			if (IsNegativeInfinity)
			{
				return "-\u221E";
			}
			return m_value.ToString();
		}

		#region IPersistentData

		public Guid GetTypeID()
		{
			return TypeID;
		}

		public int GetSaveVersion()
		{
			return SaveVersion;
		}

		public void PreSave()
		{
		}

		public bool ShouldSave()
		{
			return true;
		}

		public void Save(BinaryWriter writer)
		{
			// Infinities are written as their sentinel ints and read back as the same infinities.
			PersistentUtils.WriteInt(writer, m_value);
		}

		public void SaveJson(StringBuilder writer)
		{
			PersistentUtils.WriteJsonInt(writer, "m_value", m_value);
		}

		public void Load(BinaryReader reader, int version)
		{
			// The version argument is not consulted; every version is read as one int.
			m_value = PersistentUtils.ReadInt(reader);
		}

		public void PostLoad()
		{
		}

		#endregion
	}
}
