/*
 * Maps one SliderEventType to an audio event name, both read from a JSON object. The getters
 * expose the parsed values unchanged.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class SliderAudioItem : Onyx.GameDataStructure
    {
		#region Members
		public SliderEventType SliderEventType { get { return this.sliderEventType; } }
        public string AudioEvent { get { return this.audioEvent; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// SliderEventType uses a case-sensitive Enum.Parse and throws on an unknown
					// name. AudioEvent is stored as given, or null if absent.
					if (curProp.Equals("SliderEventType"))
					{	this.sliderEventType = (SliderEventType)Enum.Parse(typeof(SliderEventType), jsonReader.ReadAsString()); }
					else if (curProp.Equals("AudioEvent"))
					{	audioEvent = jsonReader.ReadAsString(); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					// Stops at this object's EndObject so the caller's reader continues after it.
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private SliderEventType sliderEventType;
		private string audioEvent;
		#endregion // Private Members
	}
}
