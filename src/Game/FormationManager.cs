using Onyx;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace Game
{
	#region Manager

	/// <summary>
	/// This class manages the pre-defined formation patterns in world-space.
	/// </summary>
	[Serializable]
	public class FormationManager : SingletonBehavior<FormationManager>, IPersistentData, IPersistentDataJson
    {
		#region Constants

		public const int StandardFormationCount = 3;	// These are the A, X, and C formations.
		public static readonly Guid TypeID = new Guid("2213b07e-011a-4d6b-9393-21b0155840d9");

		#endregion
		#region Variables

		private Formation[] m_formations;
		public readonly OnyxEvent<int> OnFormationChanged = new OnyxEvent<int>();

		#endregion
		#region Awake / Destroy / Reset Logic

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			GameState.OnReset.Subscribe(OnGameStateReset);
		}

		/// <summary>
		/// Destroy this instance.
		/// </summary>
		protected override void OnyxDestroy()
		{
			GameState.OnReset.Unsubscribe(OnGameStateReset);
			base.OnyxDestroy();
		}

		/// <summary>
		/// Initializes the default formations.
		/// </summary>
		private void InitializeDefaultFormations()
		{
			// We check *against* null rather than *for* null to ensure no partial initialization occurs
			if (m_formations != null)
			{
				return;
			}

			RecreateFormations();
		}

		/// <summary>
		/// Recreates the formations.
		/// </summary>
		private void RecreateFormations()
		{
			m_formations = new Formation[5];

			// Double Line
			m_formations[0] = new Formation();
			m_formations[0].InitializeDoubleLine();

			// X Pattern
			m_formations[1] = new Formation();
			m_formations[1].InitializeX();

			// Single File
			m_formations[2] = new Formation();
			m_formations[2].InitializeSingleFile();

			// Custom formations
			m_formations[3] = new Formation();			
			m_formations[3].InitializeCustom();

			// Custom formations
			m_formations[4] = new Formation();
			m_formations[4].InitializeCustom();
		}

		/// <summary>
		/// Called when game state is reset.
		/// </summary>
		private void OnGameStateReset(GameState.ResetStyle style)
		{
			// We need to check the ResetStyle to ensure we are not recreating formations
			// while we are still loading the game. Otherwise, we lose our data.
			if (style == GameState.ResetStyle.LoadedGame)
			{
				RecreateFormations();

				// Clear serialized data after our formations are cleared
				m_serializedCustomFormation1.Clear();
				m_serializedCustomFormation2.Clear();
			}
		}

		#endregion
		#region Current Formation Index

		/// <summary>
		/// Gets or sets the index of the current formation.
		/// When set, we trigger the OnFormationChanged event.
		/// </summary>
		public int CurrentFormationIndex
		{
			get
			{
				return m_currentFormationIndex;
			}
			set
			{
				if (m_currentFormationIndex != value)
				{
					m_currentFormationIndex = value;
					OnFormationChanged.Trigger(m_currentFormationIndex);
				}
			}
		}

		#endregion
		#region Serialized Data

		[HideInInspector]
		PersistentData m_persistentFormationManager = new PersistentData();
		
		/// <summary>
		/// Serialized data for persistence.
		/// Do not make changes to any of these fields. If you need to, add a new
		/// field and update Save, SaveJson, Load, and LoadJson. Bump SaveVersion
		/// by 1 and ensure everything is working as before (including handling the
		/// new field being missing or its value being invalid).
		/// </summary>
		[Serializable]
		class PersistentData
		{
			[NonSerialized]
			public int m_currentFormationIndex;
			[NonSerialized]
			public List<Vector3> m_serializedCustomFormation1 = new List<Vector3>();
			[NonSerialized]
			public List<Vector3> m_serializedCustomFormation2 = new List<Vector3>();
		}

		/// <summary>
		/// Backing field for m_currentFormationIndex.
		/// </summary>
		private int m_currentFormationIndex
		{
			get { return m_persistentFormationManager.m_currentFormationIndex; }
			set { m_persistentFormationManager.m_currentFormationIndex = value; }
		}

		/// <summary>
		/// Backing field for m_serializedCustomFormation1.
		/// </summary>
		private List<Vector3> m_serializedCustomFormation1
		{
			get { return m_persistentFormationManager.m_serializedCustomFormation1; }
			set { m_persistentFormationManager.m_serializedCustomFormation1 = value; }
		}
		
		/// <summary>
		/// Backing field for m_serializedCustomFormation2.
		/// </summary>
		private List<Vector3> m_serializedCustomFormation2
		{
			get { return m_persistentFormationManager.m_serializedCustomFormation2; }
			set { m_persistentFormationManager.m_serializedCustomFormation2 = value; }
		}

		#endregion
		#region Accessors

		/// <summary>
		/// Gets the current formation.
		/// </summary>
		public Formation GetCurrentFormation()
		{
			return GetFormation(CurrentFormationIndex);
		}
		
		/// <summary>
		/// Gets the number of formations.
		/// </summary>
		public int GetFormationCount()
		{
			InitializeDefaultFormations();
			return m_formations.Length;
		}

		/// <summary>
		/// Gets the formation at the given index.
		/// </summary>
		public Formation GetFormation(int index)
		{
			InitializeDefaultFormations();
			return m_formations[index];
		}

		#endregion
		#region IPersistentData Logic

		public virtual Guid GetTypeID()
		{
			return TypeID;
		}

		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}
		
		public const int SaveVersion = 2;

		[NonSerialized]
		private int m_loadVersion;


		public virtual bool ShouldSave() 
		{
			return true;
		}

		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentFormationManager.m_currentFormationIndex);
			PersistentUtils.WriteInt(writer, m_persistentFormationManager.m_serializedCustomFormation1.Count);

			for (int i = 0; i < m_persistentFormationManager.m_serializedCustomFormation1.Count; i++)
			{
				PersistentUtils.WriteVector3(writer, m_persistentFormationManager.m_serializedCustomFormation1[i]);
			}

			PersistentUtils.WriteInt(writer, m_persistentFormationManager.m_serializedCustomFormation2.Count);
			
			for (int i = 0; i < m_persistentFormationManager.m_serializedCustomFormation2.Count; i++)
			{
				PersistentUtils.WriteVector3(writer, m_persistentFormationManager.m_serializedCustomFormation2[i]);
			}
		}
        
		public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonInt(writer, "m_currentFormationIndex", m_persistentFormationManager.m_currentFormationIndex);
            PersistentUtils.WriteJsonComma(writer);
			
			PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedCustomFormation1");
            for (int i = 0; i < m_persistentFormationManager.m_serializedCustomFormation1.Count; i++)
            {
                 if (i != 0)
                {
                   PersistentUtils.WriteJsonComma(writer);
                }
				PersistentUtils.WriteJsonVector3(writer, m_persistentFormationManager.m_serializedCustomFormation1[i]);
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);


            PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedCustomFormation2");
            for (int i = 0; i < m_persistentFormationManager.m_serializedCustomFormation2.Count; i++)
            {
                 if (i != 0)
                {
                   PersistentUtils.WriteJsonComma(writer);
                }
				PersistentUtils.WriteJsonVector3(writer, m_persistentFormationManager.m_serializedCustomFormation2[i]);
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}
	
		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;

			// Some classes may need access to certain members during the loading process, but may not be
			// constructed by the time this object is loaded. Registering these objects as such will
			// place them into the necessary location if possible.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			switch (m_loadVersion)
			{
				case 1:
					LoadVersion1(reader);
					break;
				case 2:
					LoadVersion2(reader);
					break;
				default:
					throw new Exception("Invalid version number " + version.ToString() + " passed into FormationManager.");
			}
		}
		
		public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Some classes may need access to certain members during the loading process, but may not be
            // constructed by the time this object is loaded. Registering these objects as such will
            // place them into the necessary location if possible.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}

		private void LoadVersion2(BinaryReader reader)
		{
			m_persistentFormationManager.m_currentFormationIndex = PersistentUtils.ReadInt(reader);
			
			m_serializedCustomFormation1.Clear();
			int customFormation1FormationCount = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < customFormation1FormationCount; ++i)
			{
				m_persistentFormationManager.m_serializedCustomFormation1.Add(PersistentUtils.ReadVector3(reader));
			}
			
			m_serializedCustomFormation2.Clear();
			int customFormation2FormationCount = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < customFormation2FormationCount; ++i)
			{
				m_persistentFormationManager.m_serializedCustomFormation2.Add(PersistentUtils.ReadVector3(reader));
			}
		}

		private void LoadVersion1(BinaryReader reader)
		{
			m_persistentFormationManager.m_currentFormationIndex = PersistentUtils.ReadInt(reader);
		}

		#endregion
		#region Save Serialization

		public void PreSave()
		{
			InitializeDefaultFormations();

			m_serializedCustomFormation1.Clear();
			for (int i = 0; i < m_formations[3].PositionCount; ++i)
			{
				m_serializedCustomFormation1.Add(m_formations[3].GetPositionByIndex(i));
			}

			m_serializedCustomFormation2.Clear();
			for (int i = 0; i < m_formations[4].PositionCount; ++i)
			{
				m_serializedCustomFormation2.Add(m_formations[4].GetPositionByIndex(i));
			}
		}

		public void PostLoad()
		{
			InitializeDefaultFormations();

			if(m_serializedCustomFormation1.Count > 0)
			{
				m_formations[3].ClearPositions();
				for (int i = 0; i < m_serializedCustomFormation1.Count; ++i)
				{
					m_formations[3].AddPosition(m_serializedCustomFormation1[i]);
				}
				m_serializedCustomFormation1.Clear();
			}

			if(m_serializedCustomFormation2.Count > 0)
			{
				m_formations[4].ClearPositions();
				for (int i = 0; i < m_serializedCustomFormation2.Count; ++i)
				{
					m_formations[4].AddPosition(m_serializedCustomFormation2[i]);
				}
				m_serializedCustomFormation2.Clear();
			}
		}

		#endregion
		#region Formation

		public class Formation
		{
			#region Variables

			private List<Vector3> FormationData = new List<Vector3>();

			#endregion
			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="Formation"/> class.
			/// </summary>
			public Formation()
			{
				Icon = "ICO_formationCustom";
				DisplayName = new DatabaseString(StringTableType.Gui, 1712);
			}

			#endregion
			#region Properties

			/// <summary>
			/// Gets the icon.
			/// </summary>
			public string Icon { get; private set; }

			/// <summary>
			/// Gets the display name.
			/// </summary>
			public DatabaseString DisplayName { get; private set; }

			/// <summary>
			/// Gets the distance between the characters in this formation.
			/// </summary>
			/// <value>The formation scale.</value>
			public static float FormationScale { get { return 1.25f; } }

			/// <summary>
			/// Gets the count of locations that currently exist in this formation.
			/// </summary>
			public int PositionCount { get { return FormationData.Count; } }

			/// <summary>
			/// Gets or sets the formation position offset at the given index.
			/// </summary>
			/// <param name="index">Index.</param>
			public Vector3 this[int index]
			{
				get
				{
					return FormationData[index];
				}
				set
				{
					FormationData[index] = value;
				}
			}

			#endregion
			#region Accessors

			/// <summary>
			/// Gets the formation position at the given index.
			/// If the given index is out of bounds, the result is undefined.
			/// </summary>
			public Vector3 GetPositionByIndex(int index)
			{
				return FormationData[index];
			}

			/// <summary>
			/// Sets the formation position.
			/// </summary>
			/// <param name="index">Index.</param>
			/// <param name="position">Position.</param>
			public void SetFormationPosition(int index, Vector3 position)
			{
				if (index >= FormationData.Count)
				{
					UIDebug.LogOnScreenWarning("Attempting to save a formation position in an unavailable slot.", UIDebug.Department.Programming, 10.0f);
					return;
				}
				FormationData[index] = position;
			}

			#endregion
			#region Initialization

			/// <summary>
			/// Initializes the double line formation.
			/// </summary>
			public void InitializeDoubleLine()
			{
				FormationData.Clear();
				FormationData.Add(new Vector3(0, 0.0f, 0));

				for (int i = 1; i < 12; i += 2)
				{
					FormationData.Add(new Vector3(-FormationScale, 0, -FormationScale * ((i + 1) / 2)));
					FormationData.Add(new Vector3(FormationScale, 0, -FormationScale * ((i + 1) / 2)));
				}
				Icon = "ICO_formationA";
			    DisplayName.StringID = 1709;
			}

			/// <summary>
			/// Initializes the triangle formation.
			/// </summary>
			public void InitializeTriangle()
			{
				FormationData.Clear();
				FormationData.Add(new Vector3(0, 0, 0));
				FormationData.Add(new Vector3(FormationScale, 0, -FormationScale));
				FormationData.Add(new Vector3(-FormationScale, 0, -FormationScale));
				FormationData.Add(new Vector3(FormationScale * 2, 0, -FormationScale * 2));
				FormationData.Add(new Vector3(-FormationScale * 2, 0, -FormationScale * 2));
				FormationData.Add(new Vector3(0, 0, -FormationScale * 2));
				FormationData.Add(new Vector3(FormationScale * 2, 0, -FormationScale * 3));
				FormationData.Add(new Vector3(-FormationScale * 2, 0, -FormationScale * 3));
				FormationData.Add(new Vector3(0, 0, -FormationScale * 3));
				FormationData.Add(new Vector3(FormationScale * 2, 0, -FormationScale * 4));
				FormationData.Add(new Vector3(-FormationScale * 2, 0, -FormationScale * 4));
				FormationData.Add(new Vector3(0, 0, -FormationScale * 4));

				Icon = "ICO_formationB";
				DisplayName.StringID = 1710;
			}


			/// <summary>
			/// Initializes the single file formation.
			/// </summary>
			public void InitializeSingleFile()
			{
				FormationData.Clear();

				for (int i = 0; i < 12; ++i)
				{
					FormationData.Add(new Vector3(0, 0, -FormationScale * i));
				}
				Icon = "ICO_formationC";
			    DisplayName.StringID = 1711;
			}

			/// <summary>
			/// Initializes the X formation.
			/// </summary>
			public void InitializeX()
			{
				FormationData.Clear();

				for (int i = 0; i < 12; i += 3)
				{
					int j = (2 * (i / 3));
					FormationData.Add(new Vector3(-FormationScale, 0, -FormationScale * j));
					FormationData.Add(new Vector3(FormationScale, 0, -FormationScale * j));
					FormationData.Add(new Vector3(0, 0, -FormationScale * (j + 1)));
				}
				Icon = "ICO_formationX";
				DisplayName.StringID = 2999;
			}

			/// <summary>
			/// Initializes the custom formations.
			/// </summary>
			public void InitializeCustom()
			{
				InitializeSingleFile();
				Icon = "ICO_formationCustom";
				DisplayName.StringID = 1712;
			}

			/// <summary>
			/// Clears the positions of all points in this formation.
			/// </summary>
			public void ClearPositions()
			{
				FormationData.Clear();
			}

			/// <summary>
			/// Appends the given position to the end of this formation.
			/// </summary>
			public void AddPosition(Vector3 position)
			{
				FormationData.Add(position);
			}

			#endregion
		}

        #endregion
	}

	#endregion
}
