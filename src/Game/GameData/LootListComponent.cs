/*
 * Holds one loot list: a condition, an output chance, an output mode and an array of LootItem
 * entries. Parse fills these from one JSON object. UpdateReferences then passes the provider on to
 * every item, so each item resolves its own references.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class LootListComponent : GameDataComponent
	{
		private static LootListComponent s_empty;
		public static LootListComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LootListComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public ConditionalExpression Conditional { get; private set; }
		public float OutputChance { get; private set; }
		public LootListOutputMode OutputMode { get; private set; }
		public LootItem[] Items { get; set; }
		/// <summary>
		/// A missing Items array is first replaced with a zero-length one. After this call Items is
		/// non-null, and for an empty list the loop runs zero times.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if (Items == null)
			{
				Items = new LootItem [0];
			}
			for (int i = 0; i < Items.Length; i++)
			{
				Items[i].UpdateReferences(gameDataManager);
			}
		}
		/// <summary>
		/// The shared Empty instance likewise gets a zero-length Items array instead of null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			Items = new LootItem [0];
		}
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("Conditional"))
					{
						Conditional = GameDataObject.ParseConditional(jsonReader);
					}
					else if (propertyName.Equals("OutputChance"))
					{
						// The chance is narrowed from decimal to float, and a JSON null makes
						// .Value throw InvalidOperationException.
						OutputChance = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (propertyName.Equals("OutputMode"))
					{
						OutputMode = (LootListOutputMode)Enum.Parse(typeof(LootListOutputMode), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Items"))
					{
						Items = GameDataObject.ParseArray<LootItem>(jsonReader);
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
