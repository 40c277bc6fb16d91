/*
 * Describes one ship morale state parsed from JSON: its type, the minimum morale for it, an
 * experience multiplier, and a display name stored as an integer string id. The name methods
 * resolve that id through StringTableManager in the Gui table, with or without a gender. GetName
 * forwards to the gendered form.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipMoraleState : Onyx.GameDataStructure, IDisplayName
	{
		#region Members
		public MoraleStateType Type { get { return mType; } }
		public int MinimumMorale { get { return mMinimumMorale; } }
		public int DisplayName { get { return mDisplayName; } }
		#endregion // Members
		
		#region IDisplayName Members
		/// <summary>
		/// Reports Gui because both GetDisplayName overloads look the id up in that table.
		/// </summary>
		public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }
		public string GetDisplayName()
		{ return StringTableManager.GetText(StringTableType.Gui, mDisplayName); }
		
		public string GetDisplayName(Gender gender)
		{ return StringTableManager.GetText(StringTableType.Gui, mDisplayName, gender); }
		#endregion // IDisplayName Members
		
		public float ExperienceMultiplier { get { return mExperienceMultiplier; } }
		
		#region GameDataStructure
		protected override void InitEmptyComponent()
		{
			// An empty component starts with -1 as its string id instead of the int default of 0.
			mDisplayName = -1;
		}

		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					// Integer keys read through ReadAsInt32().Value, which needs a non-null JSON
					// number. ExperienceMultiplier is read as a decimal and then narrowed to
					// float.
					string curProp = jsonReader.Value as string;
					// Enum.Parse is case-sensitive and throws on a name that MoraleStateType does
					// not define.
					if (curProp.Equals("Type"))	// Enum
					{	mType = (MoraleStateType)Enum.Parse(typeof(MoraleStateType), jsonReader.ReadAsString()); }
					else if (curProp.Equals("MinimumMorale"))
					{	mMinimumMorale = jsonReader.ReadAsInt32().Value; }
					else if (curProp.Equals("DisplayName"))
					{	mDisplayName = jsonReader.ReadAsInt32().Value; }
					else if (curProp.Equals("ExperienceMultiplier"))
					{	mExperienceMultiplier = (float)jsonReader.ReadAsDecimal().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Name Members
		public string GetName(Gender gender)
		{ return GetDisplayName(gender); }
		#endregion // Name Members

		#region Private Members
		private MoraleStateType mType;
		private int mMinimumMorale;
		private int mDisplayName;
		private float mExperienceMultiplier;
		#endregion // Private Members
	}
}
