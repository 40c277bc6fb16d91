using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	/// <summary>
	/// A component that can be used to store a series of thresholds for the Axis members related to
	/// reputation values.  Currently this can be used for extreme deeds or the quests menu readouts
	/// </summary>
	public class ReputationThresholdComponent : GameDataComponent
	{
		private static ReputationThresholdComponent s_empty;
		public ReputationThresholdComponent() { }

		public static ReputationThresholdComponent Empty
    {
			get
			{
				if (s_empty == null)
				{
					s_empty = new ReputationThresholdComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		#region Properties (2) 

		public Axis Axis { get; private set; }

		public List<float> Thresholds { get; set;}

		#endregion Properties 

		#region Methods (1) 

		// Public Methods (1) 

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string name = jsonReader.Value as string;
					if(name.Equals("Axis"))
					{
						this.Axis = (Axis)Enum.Parse(typeof(Axis), jsonReader.ReadAsString());
					}
					else if (name.Equals("Thresholds"))
					{
						this.Thresholds = ParseFloatArray(jsonReader);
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
