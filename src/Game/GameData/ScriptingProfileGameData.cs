/*
 * Holds the data for one scripting profile as a game data object. Every public property after
 * ScriptingProfileComponent simply returns the member of the same name on that one component.
 * AssignComponentLinks sets the component, so it has to run before any of those properties is
 * read. When the object has no such component, ScriptingProfileComponent.Empty is used instead.
 * Empty supplies a placeholder profile that is created once and then shared.
 */
using System;
using Onyx;

namespace Game.GameData
{
	public class ScriptingProfileGameData : GameDataObject 
	{
		/// <summary>
		/// This is the type GUID for this class. ScriptingProfileGameDataReference builds its
		/// s_dataTypeIDs entry from the same string, so the two must always be changed together.
		/// </summary>
		public const string DataTypeID = "ff60faf0-ec6b-4724-9ad7-4a33ee202107";
		public const string BundleName = "";

		/// <summary>
		/// Backing field for Empty. It stays null until Empty is first read.
		/// </summary>
		private static ScriptingProfileGameData s_empty;

		public ScriptingProfileGameData() : base() { }

		/// <summary>
		/// The first read creates the instance and runs InitEmptyGameDataObject on it once. Every
		/// later read returns that same object, so all callers share it, including references whose
		/// lookup failed.
		/// </summary>
		public static ScriptingProfileGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ScriptingProfileGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		/// <summary>
		/// Only AssignComponentLinks sets this. Until it runs the value is null, and each
		/// pass-through getter below would dereference null.
		/// </summary>
		public ScriptingProfileComponent ScriptingProfileComponent { get; private set; }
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
		/// <summary>
		/// Each linked record here appears twice: once as a resolved object and once as its Guid.
		/// Both values come straight from the component.
		/// </summary>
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

		/// <summary>
		/// The base linking runs first. The component is then looked up by type. The as-cast gives
		/// null both when no component exists and when the found object is not a
		/// ScriptingProfileComponent, and in either case the component's shared Empty is used.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ScriptingProfileComponent = GetComponent(typeof(ScriptingProfileComponent)) as ScriptingProfileComponent;
			if (this.ScriptingProfileComponent == null)
			{
				this.ScriptingProfileComponent = Game.GameData.ScriptingProfileComponent.Empty;
			}

		}
	}
} // namespace Game.GameData
