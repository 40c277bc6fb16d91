/*
 * Describes a shield item: its type, attachment, base deflect, reflex and accuracy bonuses, and
 * references to an animation stance and an audio event list. Parse reads scalars and the two Guid
 * IDs, UpdateReferences then resolves those IDs to objects with Empty fallbacks, so the two calls
 * must happen in that order. GetBaseDefenseBonus maps a defense type onto the stored bonuses.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class ShieldComponent : GameDataComponent
	{
		private static ShieldComponent s_empty = null;
		public static ShieldComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShieldComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public ShieldType ShieldType
		{
			get; private set;
		}
		
		public ShieldAttachmentType AttachmentType
		{
			get; private set;
		}
		
		public AnimationStanceGameData AnimationStance
		{
			get; private set;
		}
		
		public Guid AnimationStanceID
		{
			get; private set;
		}
		
		public int BaseDeflectBonus
		{
			get; private set;
		}
		
		public int BaseReflexBonus
		{
			get; private set;
		}
		
		public int BaseAccuracyBonus
		{
			get; private set;
		}
		
		public ShieldAudioEventListGameData AudioEventList
		{
			get; private set;
		}
		
		public Guid AudioEventListID
		{
			get; private set;
		}
		
		/// <summary>
		/// Each lookup keeps the object only when it has the expected type; a missing or mistyped
		/// entry is replaced by that type's Empty, so AnimationStance and AudioEventList are never
		/// null afterwards.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			this.AnimationStance = gameDataManager.GetGameDataObject(AnimationStanceID) as AnimationStanceGameData;
			if (AnimationStance == null)
			{
				this.AnimationStance = AnimationStanceGameData.Empty;
			}
			
			this.AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as ShieldAudioEventListGameData;
			if (AudioEventList == null)
			{
				this.AudioEventList = ShieldAudioEventListGameData.Empty;
			}
		}
		
		/// <summary>
		/// Gives the shared Empty shield placeholder references, so its stance and audio list can
		/// be read before any provider lookup.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.AnimationStance = AnimationStanceGameData.Empty;
			this.AudioEventList = ShieldAudioEventListGameData.Empty;
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("ShieldType"))
					{
						this.ShieldType = (ShieldType)Enum.Parse(typeof(ShieldType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AttachmentType"))
					{
						this.AttachmentType = (ShieldAttachmentType)Enum.Parse(typeof(ShieldAttachmentType), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("AnimationStanceID"))
					{
						this.AnimationStanceID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("BaseDeflectBonus"))
					{
						// Value throws if the JSON value is null, so each integer bonus must be
						// present as a number when its property appears.
						this.BaseDeflectBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("BaseReflexBonus"))
					{
						this.BaseReflexBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("BaseAccuracyBonus"))
					{
						this.BaseAccuracyBonus = jsonReader.ReadAsInt32().Value;
					}
					else if (propertyName.Equals("AudioEventListID"))
					{
						this.AudioEventListID = new Guid(jsonReader.ReadAsString());
					}
				}
                else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Only Deflect and Reflex have their own bonus; for example Deflect returns
		/// BaseDeflectBonus, while any other defense type falls through the switch.
		/// </summary>
		public int GetBaseDefenseBonus(DefenseType defense)
		{
			switch(defense)
			{
				case DefenseType.Deflect:
				{
					return this.BaseDeflectBonus;
				}
				case DefenseType.Reflex:
				{
					return this.BaseReflexBonus;
				}
			}
			// Reached for every defense type other than Deflect and Reflex; BaseAccuracyBonus is
			// never returned by this method.
			return 0;
		}
	}
}
