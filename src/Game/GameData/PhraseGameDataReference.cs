/*
 * Resolves a chant phrase record from its ID on first use and exposes its phrase and
 * progression-unlock components together with the phrase's fields. Every field reads through
 * PhraseComponent, whose getter resolves the record if it is not cached yet, so the first read of
 * any field triggers the lookup. A failed lookup caches the shared empty phrase record and, during
 * play, also clears the ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;



namespace Game.GameData
{
	[Serializable]
	public class PhraseGameDataReference : Onyx.GameDataReference
	{
		/// <summary>
		/// Holds the one phrase type ID; it is shared by all instances and returned as is by
		/// GetDataTypes.
		/// </summary>
		private readonly static System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new Guid("a25d164c-20bc-4381-ab3f-bb11219d67f4"),
		};

		private PhraseGameData m_data = null;

		public PhraseGameDataReference()
		{
		}

		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override Onyx.GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public PhraseGameData Data
		{
			get
			{
				// Once resolved, m_data stays non-null, because AssignReference stores either the
				// found record or the empty one; later reads skip the lookup.
				if(m_data != null)
				{
					return m_data;
				}

				AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// The as cast gives null both for an unknown ID and for a record of another type, and
			// both cases take the fallback.
			m_data = ResourceManager.GetGameDataObject(ID) as PhraseGameData;
			if(m_data == null)
			{
				m_data = PhraseGameData.Empty;
				if(UnityEngine.Application.isPlaying)
				{
					ID = System.Guid.Empty;
				}
			}
		}


		public PhraseComponent PhraseComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.PhraseComponent;
				}

				AssignReference();
				return m_data.PhraseComponent;
			}
		}
		
		/// <summary>
		/// Exposed on its own; none of the pass-through fields below read from this component.
		/// </summary>
		public ProgressionUnlockableComponent ProgressionUnlockableComponent
		{
			get
			{
				if(m_data != null)
				{
					return m_data.ProgressionUnlockableComponent;
				}

				AssignReference();
				return m_data.ProgressionUnlockableComponent;
			}
		}



        
		public string Icon
		{
			get 
			{
				return PhraseComponent.Icon;
			}
		}

        
        /// <summary>
        /// An int stored on the component; the text forms come from the GetDisplayName overloads,
        /// with or without a gender.
        /// </summary>
        public int  DisplayName
        {
            get 
			{
                return PhraseComponent.DisplayName;
            }
        }
        
        public string  GetDisplayName()
        {
            return PhraseComponent.GetDisplayName();
        }
        
        public string GetDisplayName(Game.GameData.Gender gender)
        {
            return PhraseComponent.GetDisplayName(gender);
        }
        
        
        /// <summary>
        /// AbilityClass and AbilityClassID, like HostileAttack and HostileAttackID, come in pairs:
        /// one gives the linked record and the other its ID, both read straight from the component.
        /// </summary>
        public CharacterClassGameData AbilityClass
        {
            get 
			{
                return PhraseComponent.AbilityClass;
            }
        }
		
		
		public System.Guid AbilityClassID
		{
			get
			{
			    return PhraseComponent.AbilityClassID;
			}
		}
		
		
        
        public int  Description
        {
            get 
			{
                return PhraseComponent.Description;
            }
        }
        
        public string  GetDescription()
        {
            return PhraseComponent.GetDescription();
        }
        
        public string GetDescription(Game.GameData.Gender gender)
        {
            return PhraseComponent.GetDescription(gender);
        }
        
        
		public ChatterAbilityVocalization Vocalization
		{
			get 
			{
				return PhraseComponent.Vocalization;
			}
		}

		
		public int Level
		{
			get 
			{
				return PhraseComponent.Level;
			}
		}

		
		public DefenseType DefendedBy
		{
			get 
			{
				return PhraseComponent.DefendedBy;
			}
		}

		
		public List<KeywordGameData> StatusEffectKeywords
		{
			get 
			{
				return PhraseComponent.StatusEffectKeywords;
			}
		}

		
		public List<StatusEffectGameData> StatusEffects
		{
			get 
			{
				return PhraseComponent.StatusEffects;
			}
		}

        
        public AttackBaseGameData HostileAttack
        {
            get 
			{
                return PhraseComponent.HostileAttack;
            }
        }
		
		
		public System.Guid HostileAttackID
		{
			get
			{
			    return PhraseComponent.HostileAttackID;
			}
		}
		
		

		
		public string OnChanterVisualEffectPath
		{
			get 
			{
				return PhraseComponent.OnChanterVisualEffectPath;
			}
		}

		
		public EffectAttachType ChanterVisualEffectAttach
		{
			get 
			{
				return PhraseComponent.ChanterVisualEffectAttach;
			}
		}

	}

}
