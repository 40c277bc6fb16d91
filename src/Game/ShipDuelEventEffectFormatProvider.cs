/*
 * Formats ShipDuelEventEffect arguments in composite format strings: a format item such as value
 * or overboardcrewmember, optionally followed by a colon and a specifier, selects the output.
 * Other arguments fall back to standard formatting. The Default instance has no event instance, so
 * overboard names render as *missing*.
 */
using System;
using Game.GameData;
using Game.UI;
using Onyx;

namespace Game
{
	public class ShipDuelEventEffectFormatProvider : IFormatProvider, ICustomFormatter
	{
		public static readonly ShipDuelEventEffectFormatProvider Default = new ShipDuelEventEffectFormatProvider();
		ShipDuelEventInstance m_eventInstance;

		public ShipDuelEventEffectFormatProvider() : this(null)
		{
		}

		public ShipDuelEventEffectFormatProvider(ShipDuelEventInstance instance)
		{
			m_eventInstance = instance;
		}

		#region Implementation of IFormatProvider

		public object GetFormat(Type formatType)
		{
			// Returning itself for ICustomFormatter is what makes string formatting route each
			// argument to Format.
			return formatType == typeof (ICustomFormatter) ? this : null;
		}

		#endregion Implementation of IFormatProvider
		#region Implementation of ICustomFormatter

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			ShipDuelEventEffect eventArg = arg as ShipDuelEventEffect;
			if(eventArg != null)
			{
				// Only the first two colon-separated parts are used; the name is matched
				// case-insensitively, and an unknown name throws.
				string[] split = format.Split(':');
				string specifier = split.Length < 2 ? string.Empty : split[1];
				switch(split[0].ToLowerInvariant())
				{
					case "value":
						return FormatValue(eventArg, specifier);
					case "overboardcrewmember":
						return FormatOverboardCrewMember(eventArg, specifier);
				}
				throw new NotImplementedException("Unsupported ShipDuelEvent format parameter '" + split[0] + "'");
			}

			return HandleOtherFormats(format, arg);
		}

		public string FormatValue(ShipDuelEventEffect effect, string specifier)
		{
			// The specifier is passed on unchanged to the status effect formatter.
			return StatusEffectFormatProvider.FormatValueHelper( effect.Value, specifier );
		}

		public string FormatOverboardCrewMember(ShipDuelEventEffect effect, string specifier)
		{
			ShipCrewMember crewMember = m_eventInstance == null ? null : m_eventInstance.OverboardCrewMember;
			return crewMember != null ? crewMember.GetName() : "*missing*";
		}

		private string HandleOtherFormats(string format, object arg)
		{
			var formattable = arg as IFormattable;
			if(formattable != null)
				return formattable.ToString(format, System.Globalization.CultureInfo.CurrentCulture);
			// Null arguments format as an empty string.
			return arg != null ? arg.ToString() : String.Empty;
		}
		#endregion
	}
}
