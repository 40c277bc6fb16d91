/*
 * Defines a ship attribute: its type, an icon name and a display name stored as an integer
 * string-table ID. The GetDisplayName overloads look that ID up in the Gui string table,
 * optionally with a gender form. Parse fills the fields from JSON and the shared Empty instance
 * marks the name as unset.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class ShipAttributeComponent : GameDataComponent
	{
		private static ShipAttributeComponent s_empty = null;
		public static ShipAttributeComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipAttributeComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public ShipAttributeType Type
		{
			get; private set;
		}
		
		/// <summary>
		/// Not text but an ID into the Gui string table; the text comes from GetDisplayName.
		/// </summary>
		public int DisplayName
		{
			get; private set;
        }
		
		/// <summary>
		/// Fixed to Gui, matching the table both GetDisplayName overloads query.
		/// </summary>
		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Gui; }
		}
		
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

		public string Icon
		{
			get; private set;
		}
		
		protected override void InitEmptyComponent()
		{
			// The shared Empty instance uses -1 as its name ID instead of the default 0, so it
			// does not point at string entry 0.
			DisplayName = -1;
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("Type"))
					{
						this.Type = (ShipAttributeType)Enum.Parse(typeof(ShipAttributeType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("DisplayName"))
					{
						// Value throws on a JSON null, so a present DisplayName must be an
						// integer.
						this.DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("Icon"))
					{
						this.Icon = jsonReader.ReadAsString();
					}
				}
                else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
