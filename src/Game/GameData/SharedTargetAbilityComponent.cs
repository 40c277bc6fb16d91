/*
 * Reads one enum setting, ShareTarget, from a JSON object for an ability's shared-target
 * behaviour. Parse stops at the closing EndObject, and Empty gives a shared default instance whose
 * ShareTarget is the enum's default value.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class SharedTargetAbilityComponent : GameDataComponent
	{
		private static SharedTargetAbilityComponent s_empty = null;
		public static SharedTargetAbilityComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new SharedTargetAbilityComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public ShareTargetTypes ShareTarget
		{
			get; private set;
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("ShareTarget"))
					{
						// Enum.Parse accepts a member name or a numeric string and throws on
						// anything else, which ends the parse with an exception.
						this.ShareTarget = (ShareTargetTypes)Enum.Parse(typeof(ShareTargetTypes), jsonReader.ReadAsString());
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
