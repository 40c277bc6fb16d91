/*
 * Holds an integer modifier for one ItemFilter value, read from a JSON object with ItemType and
 * Modifier keys. The getters return the parsed values.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SleightOfHandItemModifier : Onyx.GameDataStructure
	{
		#region Members
		public ItemFilter ItemType { get { return itemType; } }
		public int Modifier { get { return modifier; } }
		#endregion // Members

		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// ItemType must spell an ItemFilter member exactly, and Modifier must be a
					// non-null number, or the parse throws.
					if (curProp.Equals("ItemType"))
					{	itemType = (ItemFilter)Enum.Parse(typeof(ItemFilter), jsonReader.ReadAsString()); }
					else if (curProp.Equals("Modifier"))
					{	modifier = jsonReader.ReadAsInt32().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private ItemFilter itemType;
		private int modifier;
		#endregion // Private Members
	}
}
