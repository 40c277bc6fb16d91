/*
 * Holds a single LoadScreenImage string, read from a JSON object and stored as given, without any
 * check or resolution.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class LoadScreenComponent : GameDataComponent
	{
		private static LoadScreenComponent s_empty;
		public static LoadScreenComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LoadScreenComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public string LoadScreenImage { get; private set; }
		/// <summary>
		/// Returns at the first EndObject token. If LoadScreenImage is absent, the property keeps
		/// its previous value.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("LoadScreenImage"))
					{
						LoadScreenImage = jsonReader.ReadAsString();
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
