/*
 * A serializable handle that stores a GUID in the inherited ID and turns it into a
 * ScriptingProfileGameData on first use. Data and the ScriptingProfileComponent getter both call
 * AssignReference when nothing is cached yet. AssignReference asks ResourceManager for the object,
 * and if that fails it uses ScriptingProfileGameData.Empty and, while the application is playing,
 * clears ID. Every remaining property forwards through ScriptingProfileComponent, so reading any
 * of them triggers the same lazy resolution. Once resolved, the cached object is kept, so a later
 * change to ID only shows after AssignReference runs again.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ScriptingProfileGameDataReference : GameDataReference 
	{
      	public ScriptingProfileGameDataReference() : base() { }
      	
		/// <summary>
		/// Holds only this type's GUID, which is the same string as
		/// ScriptingProfileGameData.DataTypeID. GetDataTypes returns this one static array on every
		/// call.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("ff60faf0-ec6b-4724-9ad7-4a33ee202107") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		/// <summary>
		/// Lets the base class reach the object through Data, so it gets the same lazy resolution
		/// and Empty fallback.
		/// </summary>
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		/// <summary>
		/// Cache of the resolved object. It is null until AssignReference first runs and never null
		/// afterwards, because of the Empty fallback.
		/// </summary>
		private ScriptingProfileGameData m_data;
		
		/// <summary>
		/// Returns the cache and resolves it on the first read, so callers never receive null.
		/// </summary>
		public ScriptingProfileGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				else
				{
					AssignReference();
					return m_data;
				}
			}
		}

		/// <summary>
		/// The base step runs first, then ID is looked up. For example, if ID names nothing, or
		/// names an object of another data type, the as-cast gives null. m_data then becomes the
		/// shared Empty, and in play mode ID is reset to Guid.Empty. Outside play mode the stored
		/// ID is left unchanged.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ScriptingProfileGameData;
			if (m_data == null)
			{
				m_data = ScriptingProfileGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		/// <summary>
		/// Follows the same lazy pattern as Data. It returns whatever component the data object's
		/// own AssignComponentLinks assigned.
		/// </summary>
		public ScriptingProfileComponent ScriptingProfileComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ScriptingProfileComponent;
				}
				else
				{
					AssignReference();
					return m_data.ScriptingProfileComponent;
				}
			}
		}

		/// <summary>
		/// Each property from here on reads through ScriptingProfileComponent, so it resolves the
		/// reference first if needed.
		/// </summary>
		public Gender Gender
		{
			get
			{
				return ScriptingProfileComponent.Gender;
			}
		}

		public RaceGameData Race
		{
			get
			{
				return ScriptingProfileComponent.Race;
			}
		}

		public Guid RaceID
		{
			get
			{
				return ScriptingProfileComponent.RaceID;
			}
		}

		public Subrace Subrace
		{
			get
			{
				return ScriptingProfileComponent.Subrace;
			}
		}

		public CultureGameData Culture
		{
			get
			{
				return ScriptingProfileComponent.Culture;
			}
		}

		public Guid CultureID
		{
			get
			{
				return ScriptingProfileComponent.CultureID;
			}
		}

		public BackgroundGameData Background
		{
			get
			{
				return ScriptingProfileComponent.Background;
			}
		}

		public Guid BackgroundID
		{
			get
			{
				return ScriptingProfileComponent.BackgroundID;
			}
		}

		public DeityGameData Deity
		{
			get
			{
				return ScriptingProfileComponent.Deity;
			}
		}

		public Guid DeityID
		{
			get
			{
				return ScriptingProfileComponent.DeityID;
			}
		}

		public PaladinOrderGameData PaladinOrder
		{
			get
			{
				return ScriptingProfileComponent.PaladinOrder;
			}
		}

		public Guid PaladinOrderID
		{
			get
			{
				return ScriptingProfileComponent.PaladinOrderID;
			}
		}

		public ScriptingProfileClassesStructure Classes
		{
			get
			{
				return ScriptingProfileComponent.Classes;
			}
		}

		public ScriptingProfileAttributesStructure[] Attributes
		{
			get
			{
				return ScriptingProfileComponent.Attributes;
			}
		}

		public ScriptingProfileSkillsStructure Skills
		{
			get
			{
				return ScriptingProfileComponent.Skills;
			}
		}

		public ScriptingProfileDispositionsStructure Dispositions
		{
			get
			{
				return ScriptingProfileComponent.Dispositions;
			}
		}

		public ScriptingProfileCompanionsStructure Companions
		{
			get
			{
				return ScriptingProfileComponent.Companions;
			}
		}

		public GameDifficulty Difficulty
		{
			get
			{
				return ScriptingProfileComponent.Difficulty;
			}
		}

		public Int32 CurrentHourOfDay
		{
			get
			{
				return ScriptingProfileComponent.CurrentHourOfDay;
			}
		}
 
	}
} // namespace Game.GameData
