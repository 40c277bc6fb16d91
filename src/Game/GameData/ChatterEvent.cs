/*
 * Configures one kind of chatter event: its priority and cooldown, its interrupt and queue
 * settings, a maximum wait time and a chatter prefix string. Parse fills these from a JSON object
 * and matches four enum fields by member name.
 */
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ChatterEvent : Onyx.GameDataStructure
	{
		public ChatterEvent()
		{
		}

		public Game.GameData.ChatterEventType EventType
		{
			get;
			private set;
		}

		public float Priority
		{
			get;
			private set;
		}

		public float Cooldown
		{
			get;
			private set;
		}

		public Game.GameData.InterruptType OnInterrupt
		{
			get;
			private set;
		}

		public Game.GameData.ChatterLevel InterruptionLevel
		{
			get;
			private set;
		}

		public Game.GameData.QueueType OnQueued
		{
			get;
			private set;
		}

		public float MaxWaitTime
		{
			get;
			private set;
		}

		public string ChatterPrefix
		{
			get;
			private set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("EventType"))
					{
						// EventType, OnInterrupt, InterruptionLevel and OnQueued all go through
						// Enum.Parse, so a value that is not a recognized member name of its enum
						// throws ArgumentException.
						this.EventType = (Game.GameData.ChatterEventType)(System.Enum.Parse(typeof(Game.GameData.ChatterEventType), jsonReader.ReadAsString()));
					}
					else if (text.Equals("Priority"))
					{
						// Priority, Cooldown and MaxWaitTime are read as decimals and narrowed to
						// float.
						this.Priority = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("Cooldown"))
					{
						this.Cooldown = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("OnInterrupt"))
					{
						this.OnInterrupt = (Game.GameData.InterruptType)(System.Enum.Parse(typeof(Game.GameData.InterruptType), jsonReader.ReadAsString()));
					}
					else if (text.Equals("InterruptionLevel"))
					{
						this.InterruptionLevel = (Game.GameData.ChatterLevel)(System.Enum.Parse(typeof(Game.GameData.ChatterLevel), jsonReader.ReadAsString()));
					}
					else if (text.Equals("OnQueued"))
					{
						this.OnQueued = (Game.GameData.QueueType)(System.Enum.Parse(typeof(Game.GameData.QueueType), jsonReader.ReadAsString()));
					}
					else if (text.Equals("MaxWaitTime"))
					{
						this.MaxWaitTime = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (text.Equals("ChatterPrefix"))
					{
						// The prefix is stored as given, and it stays null when the property is
						// absent.
						this.ChatterPrefix = jsonReader.ReadAsString();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
