/*
 * Holds a rest duration and a Gui string-table id read from one JSON object. Parse fills both,
 * GetDisplayName turns the id into text, and Empty supplies a shared placeholder; no references
 * are resolved, so parsing is the only setup step.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Linq;

namespace Game.GameData
{
	/// <summary>
	/// A game data component that defines the amount of rest time required to recover from
	/// HP damage
	/// </summary>
	public class RecoveryTimeComponent : GameDataComponent
	{
		private static RecoveryTimeComponent s_empty;
		public RecoveryTimeComponent() { }

		/// <summary>
		/// Built on first access and then reused, so every caller gets the same instance.
		/// </summary>
		public static RecoveryTimeComponent Empty
    {
			get
			{
				if (s_empty == null)
				{
					s_empty = new RecoveryTimeComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (3) 

		public int DisplayName { get; private set; }

		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Gui; }
		}

		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Gui,
				  DisplayName);
		}

		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui,
				  DisplayName, gender);
		}

		/// <summary>
		/// The rest duration required to heal hp damage
		/// </summary>
		public float Duration { get; private set; }

		#endregion Properties 

		#region Methods (2) 

		// Protected Methods (1) 

		protected override void InitEmptyComponent()
		{
			// Only the empty placeholder gets -1; a newly constructed component keeps 0 unless the
			// JSON supplies DisplayName.
			DisplayName = -1;
		}

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			// Reads token by token and returns at the first EndObject.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if (name.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					if (name.Equals("Duration"))
					{
						// The decimal is narrowed to float; a null JSON value makes .Value throw.
						Duration = (float)jsonReader.ReadAsDecimal().Value;
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion Methods 
	}
}
