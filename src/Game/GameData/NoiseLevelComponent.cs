/*
 * Describes a noise level: a Gui string ID for its name and a radius, both read from one JSON
 * object by Parse. GetName looks the ID up in the Gui table, optionally with a gender. The shared
 * Empty instance stores -1 as its name ID.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class NoiseLevelComponent : GameDataComponent
	{
		public NoiseLevelComponent()
		{

		}

		public static NoiseLevelComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new NoiseLevelComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public int Name
		{
			get;
			private set;
		}

		public StringTableType NameStringTable
		{
			get { return StringTableType.Gui; }
		}

		public String GetName()
		{
			return StringTableManager.GetText( StringTableType.Gui, Name );
		}
		public String GetName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Gui, Name, gender );
		}

		public float Radius
		{
			get;
            private set;
		}

		protected override void InitEmptyComponent()
		{
			// Only Name is set for Empty; Radius keeps its float default of 0.
			Name = -1;
		}

		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					String propertyName = jsonReader.Value as String;
					if( propertyName.Equals( "Name" ) )
					{
						this.Name = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals( "Radius" ) )
					{
						// The cast from decimal? throws if the value is JSON null; any other
						// number is narrowed to float.
						this.Radius = (float)jsonReader.ReadAsDecimal();
					}
				}
				else if( jsonReader.TokenType == JsonToken.EndObject )
				{
					return; //We're good
				}
			}
		}

		static NoiseLevelComponent s_empty;
	}

}
