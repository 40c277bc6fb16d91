/*
 * Keeps the player ship's crew state: morale, the wage, food and drink rates, the recruited crew
 * list, the docked state and location, and the game objects that stand for crew members in loaded
 * scenes. Each update, once world time passes NextSupplyTick, it charges wages and consumes food
 * and drink. It then turns shortages and rates into morale changes and advances the tick one day
 * at a time. Morale gates experience through the configured morale states, and most crew queries
 * read the active ship from ShipManager. Binary and JSON save go through the persistent block, and
 * binary load supports save versions one to five.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game;
using Game.GameData;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;
using Game.UI;
using Newtonsoft.Json;
using Ship = Game.ShipConfiguration;

namespace Game
{
[System.Serializable]
public class ShipCrewManager : SingletonBehavior<ShipCrewManager>, IPersistentData, IPersistentDataJson
{
	/// <summary>
	/// Identity the save system uses for this object's persisted block, returned by GetTypeID.
	/// </summary>
	public static readonly Guid TypeID = new Guid("e3007e3d-d9a2-402d-a626-f26e883ac401");
    /// <summary>
    /// Returned by GetSaveVersion and matched by the switch in Load, so raising it needs a matching
    /// LoadVersionN case there and matching writes in Save.
    /// </summary>
    public const int SaveVersion = 5;

	#region Static Members

	/// <summary>
	/// Static flag shared by every instance. It starts false, so the first update that runs outside
	/// a load recomputes NextSupplyTick once; PostLoad sets it true so that recompute is not
	/// repeated after a load.
	/// </summary>
	private static bool s_loaded = false;

	#endregion

	#region Nested Types

	/// <summary>
	/// Holds every persisted field in one block. Unity serializes only Morale, because the other
	/// fields are NonSerialized; they survive only through the Save and Load methods below.
	/// </summary>
	[System.Serializable]
	class PersistentData
	{
		public Int32		Morale;
		/// <summary>
		/// Defaults to Normal, which gives a wage multiplier of 1 in GetModifierForSupplyRate until
		/// a rate is loaded or set.
		/// </summary>
		[System.NonSerialized] public ShipSupplyRate WageRate = ShipSupplyRate.Normal;
		[System.NonSerialized] public ShipSupplyRate FoodRate = ShipSupplyRate.Normal;
		[System.NonSerialized] public ShipSupplyRate DrinkRate = ShipSupplyRate.Normal;
		/// <summary>
		/// Entries whose ID no longer resolves on load are replaced with ShipCrewMemberData.Empty,
		/// not removed, so the count matches the saved count.
		/// </summary>
		[System.NonSerialized] public List<ShipCrewMemberData> CrewRecruited = new List<ShipCrewMemberData>();
		/// <summary>
		/// Game time at which the next daily deduction is due; OnyxUpdate compares it to the
		/// current world time.
		/// </summary>
		[System.NonSerialized] public GameDateTime NextSupplyTick = new GameDateTime();
        [System.NonSerialized] public ShipDockedState m_dockedState = ShipDockedState.AtLanding;
        /// <summary>
        /// Starts as Empty rather than null; Save still writes Guid.Empty if it is ever null.
        /// </summary>
        [System.NonSerialized] public WorldMapLocationGameData m_dockedLocation = WorldMapLocationGameData.Empty;
    }

	#endregion


	#region Private Member Variables

	/// <summary>
	/// Version passed to the last Load call; it selects the LoadVersionN reader.
	/// </summary>
	[NonSerialized]
	private int m_loadVersion = 0;

	[SerializeField]
	private PersistentData m_persistentShipCrewManager = new PersistentData();

	private bool			m_ShowDebugInfo;

    /// <summary>
    /// Morale change applied each day at sea for each wage rate, indexed by (int)ShipSupplyRate;
    /// the None slot is used when wages could not be paid in full.
    /// </summary>
    public int[] WageRateMoraleAdjustment = new int[(int)ShipSupplyRate.Count];
	/// <summary>
	/// Same as the wage table but for food, with the None slot used on a day the food stock ran
	/// short.
	/// </summary>
	public int[] FoodRateMoraleAdjustment = new int[(int)ShipSupplyRate.Count];
	/// <summary>
	/// Same as the wage table but for drink, with the None slot used on a day the drink stock ran
	/// short.
	/// </summary>
	public int[] DrinkRateMoraleAdjustment = new int[(int)ShipSupplyRate.Count];

    [Tooltip("Adjustment made to morale when a crew member picks up a severe injury")]
	public int OnSevereInjuryMoraleAdjustment = -2;
	[Tooltip("Adjustment made to morale when a crew member is not in the crew cabin or inactive and has an injury")]
	public int SevereInjuryDailyMoraleAdjustment = -2;
	
	/// <summary>
	/// Indexed by (int)DailyResourceType. DeductWages and DeductDailySupply set these flags and
	/// FinalizeDayAtSea reads them, so the deductions must run before FinalizeDayAtSea within the
	/// same day.
	/// </summary>
	private bool[] m_outOfResourceToday= new bool[4];

	/// <summary>
	/// Crew members whose game object is live in the current scene. Lookups such as
	/// GetShipCrewMemberForObject scan it linearly.
	/// </summary>
	private Dictionary<ShipCrewMember, GameObject> m_crewObjectMap = new Dictionary<ShipCrewMember, GameObject>();
	/// <summary>
	/// Objects taken out of the live map by RemoveFromCrewMap. OnLevelUnload destroys them, unless
	/// CreateCrewMemberGameObject moves them back first because the crew member returned.
	/// </summary>
	private Dictionary<ShipCrewMember, GameObject> m_crewObjectsToDestroy = new Dictionary<ShipCrewMember, GameObject>();
	/// <summary>
	/// Per-item consumption counts filled by DeductItems as negative numbers, for example -3 after
	/// three biscuits are eaten; DeductDailySupply clears it before each deduction and reads it
	/// afterwards.
	/// </summary>
	private Dictionary<ItemGameData, int> m_itemCountBuffer = new Dictionary<ItemGameData, int>();

	/// <summary>
	/// Filled by GenerateShipDefenders, up to the active ship's defender count.
	/// </summary>
	private List<ShipDefender> m_shipDefenders	= new List<ShipDefender>();
	
	#endregion


	#region Events

	// arg0 is crew member triggering this, arg1 is the newly assigned job, arg2 is the previous job
	public static readonly OnyxEvent<ShipCrewMember, ShipCrewJobType, ShipCrewJobType> OnCrewMemberJobChanged = new OnyxEvent<ShipCrewMember, ShipCrewJobType, ShipCrewJobType>();
	/// <summary>
	/// Raised by the SetFoodRate, SetDrinkRate and SetWageRate setters with the resource type and
	/// its new rate.
	/// </summary>
	public static readonly OnyxEvent<DailyResourceType, ShipSupplyRate> OnSupplyRateChanged = new OnyxEvent<DailyResourceType, ShipSupplyRate>();
	/// <summary>
	/// Raised after every AdjustMorale change that gets past the crew check; SetMorale does not
	/// raise it.
	/// </summary>
	public static readonly OnyxEvent OnShipMoraleChanged = new OnyxEvent();

	#endregion
	public virtual System.Guid GetTypeID()
	{
		return TypeID;
	}

	public virtual int GetSaveVersion()
	{
		return SaveVersion;
	}

    #region Shortcuts

    /// <summary>
    /// Morale and the properties below forward straight to the persistent block, so values read or
    /// written here are the ones Save writes.
    /// </summary>
    public Int32 Morale
    {
        get { return m_persistentShipCrewManager.Morale; }
        set { m_persistentShipCrewManager.Morale = value; }
    }

    public ShipSupplyRate WageRate
    {
        get { return m_persistentShipCrewManager.WageRate; }
        set { m_persistentShipCrewManager.WageRate = value; }
    }

    public ShipSupplyRate FoodRate
    {
        get { return m_persistentShipCrewManager.FoodRate; }
        set { m_persistentShipCrewManager.FoodRate = value; }
    }

    public ShipSupplyRate DrinkRate
    {
        get { return m_persistentShipCrewManager.DrinkRate; }
        set { m_persistentShipCrewManager.DrinkRate = value; }
    }

    public List<ShipCrewMemberData> CrewRecruited
    {
        get { return m_persistentShipCrewManager.CrewRecruited; }
        set { m_persistentShipCrewManager.CrewRecruited = value; }
    }

    GameDateTime NextSupplyTick
    {
        get { return m_persistentShipCrewManager.NextSupplyTick; }
        set { m_persistentShipCrewManager.NextSupplyTick = value; }
    }

    ShipDockedState m_dockedState
    {
        get { return m_persistentShipCrewManager.m_dockedState; }
        set { m_persistentShipCrewManager.m_dockedState = value; }
    }

    WorldMapLocationGameData m_dockedLocation
    {
        get { return m_persistentShipCrewManager.m_dockedLocation; }
        set { m_persistentShipCrewManager.m_dockedLocation = value; }
    }

    #endregion

    /// <summary>
    /// Nothing needs preparing before Save; the supply tick's own PreSave is called inside Save
    /// instead.
    /// </summary>
    public virtual void PreSave()
	{
	}

	// Input: None
	// Description: Should this object be saved.
	// Output: None.
	public virtual bool ShouldSave()
	{
		return true;
	}

	// Input: None
	// Description: Save out a binary representation of the data that this class wants to save.
	// Output: None.
	public virtual void Save(BinaryWriter writer)
	{
		// Field order here is the file layout; LoadVersion5 reads the same fields in the same
		// order, and any change must be mirrored there.
		PersistentUtils.WriteInt(writer, m_persistentShipCrewManager.Morale);
		PersistentUtils.WriteEnum(writer, m_persistentShipCrewManager.WageRate);
		PersistentUtils.WriteEnum(writer, m_persistentShipCrewManager.FoodRate);
		PersistentUtils.WriteEnum(writer, m_persistentShipCrewManager.DrinkRate);
		// Writes the count first, then one GUID per entry, so the loader knows how many GUIDs
		// follow.
		PersistentUtils.WriteInt(writer, m_persistentShipCrewManager.CrewRecruited.Count);
		for (int i = 0; i < m_persistentShipCrewManager.CrewRecruited.Count; i++)
		{
			PersistentUtils.WriteGuid(writer, m_persistentShipCrewManager.CrewRecruited[i].ID);
		}
		// The tick's own version is written ahead of its data, so the loader can pass that version
		// to GameDateTime.Load.
		PersistentUtils.WriteInt(writer, m_persistentShipCrewManager.NextSupplyTick.GetSaveVersion());
		m_persistentShipCrewManager.NextSupplyTick.PreSave();
		m_persistentShipCrewManager.NextSupplyTick.Save(writer);
		PersistentUtils.WriteEnum(writer, m_persistentShipCrewManager.m_dockedState);
		// A null location is written as Guid.Empty, which does not resolve on load and so comes
		// back as WorldMapLocationGameData.Empty.
		if (m_persistentShipCrewManager.m_dockedLocation != null)
		{
			PersistentUtils.WriteGuid(writer, m_persistentShipCrewManager.m_dockedLocation.ID);
		}
		else
		{
			PersistentUtils.WriteGuid(writer, Guid.Empty);
		}
	}

    /// <summary>
    /// Writes the same fields as Save as named JSON values, with a comma after each one except the
    /// last; the crew array puts commas only between elements.
    /// </summary>
    public virtual void SaveJson(StringBuilder writer)
    {
        PersistentUtils.WriteJsonInt(writer, "Morale", m_persistentShipCrewManager.Morale);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "WageRate", m_persistentShipCrewManager.WageRate);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "FoodRate", m_persistentShipCrewManager.FoodRate);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "DrinkRate", m_persistentShipCrewManager.DrinkRate);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonArrayBegin(writer, "CrewRecruited");
        for (int index = 0; index < m_persistentShipCrewManager.CrewRecruited.Count; index++)
        {
            if (index != 0)
            {
                PersistentUtils.WriteJsonComma(writer);
            }
            PersistentUtils.WriteJsonArrayValue(writer, m_persistentShipCrewManager.CrewRecruited[index].ID.ToString());
        }
        PersistentUtils.WriteJsonArrayEnd(writer);
        PersistentUtils.WriteJsonComma(writer);
        // The tick writes its own JSON fields, so no key name is given here; the comma after it
        // keeps the next field separated.
        m_persistentShipCrewManager.NextSupplyTick.PreSave();
        m_persistentShipCrewManager.NextSupplyTick.SaveJson(writer);
        PersistentUtils.WriteJsonComma(writer);

        PersistentUtils.WriteJsonEnum(writer, "m_dockedState", m_persistentShipCrewManager.m_dockedState);
        PersistentUtils.WriteJsonComma(writer);
        if (m_persistentShipCrewManager.m_dockedLocation != null)
        {
            PersistentUtils.WriteJsonGuid(writer, "m_dockedLocation", m_persistentShipCrewManager.m_dockedLocation.ID);
        }
        else
        {
            PersistentUtils.WriteJsonGuid(writer, "m_dockedLocation", Guid.Empty);
        }
    }

	// Input: Binary reader to get data from and a version number to allow for multiple iterations of a save file
	// Description: Load our binary data and store it in memory.
	// Output: None.
	public virtual void Load(BinaryReader reader, int version)
	{
		m_loadVersion = version;

        // Registers with SaveLoadManager before any data is read, using the version the file was
        // saved with.
        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
		
		// Each case reads one historical layout; a version outside one to five throws, which stops
		// loading this object.
		switch(m_loadVersion)
		{
			case 5:
				LoadVersion5(reader);
				break;
			case 4:
                LoadVersion4(reader);
                break;
			case 3:
				LoadVersion3(reader);
				break;
			case 2:
				LoadVersion2(reader);
				break;
			case 1:
				LoadVersion1(reader);
				break;
			default:
				throw new System.Exception("Invalid version number " + version.ToString() + " passed into ShipCrewManager.");
		}
	}

	public virtual void LoadJson(JsonTextReader jsonReader)
    {
        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    /// <summary>
    /// Reads the current layout in the same order Save writes it: morale, three rates, recruited
    /// crew, supply tick with its version, docked state, docked location.
    /// </summary>
    private void LoadVersion5(BinaryReader reader)
	{
		m_persistentShipCrewManager.Morale = PersistentUtils.ReadInt(reader);
		m_persistentShipCrewManager.WageRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.FoodRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.DrinkRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		// Clears through the shortcut property, which is the same list the loop below appends to,
		// so a load replaces the list rather than extending it.
		CrewRecruited.Clear();
		// i holds the saved count and loadID walks the entries, so loadID also indexes the entry
		// just added for the null check.
		for (Int32 i = PersistentUtils.ReadInt(reader), loadID = 0; loadID < i; ++loadID)
		{
            m_persistentShipCrewManager.CrewRecruited.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewMemberData);
			if(m_persistentShipCrewManager.CrewRecruited[loadID] == null)
			{
				m_persistentShipCrewManager.CrewRecruited[loadID] = ShipCrewMemberData.Empty;
			}
		}

		int version = PersistentUtils.ReadInt(reader);
		m_persistentShipCrewManager.NextSupplyTick.Load(reader, version);

		m_persistentShipCrewManager.m_dockedState = (ShipDockedState)PersistentUtils.ReadEnum(reader, typeof(ShipDockedState));
		// The GUID is looked up as game data; anything that fails the cast or does not resolve
		// falls back to Empty on the next line.
		m_persistentShipCrewManager.m_dockedLocation = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapLocationGameData;
		if(m_persistentShipCrewManager.m_dockedLocation == null)
		{
			m_persistentShipCrewManager.m_dockedLocation = WorldMapLocationGameData.Empty;
		}
	}

	/// <summary>
	/// Same layout as version five but without the docked location, which keeps whatever value it
	/// held before the load.
	/// </summary>
	private void LoadVersion4(BinaryReader reader)
	{
		m_persistentShipCrewManager.Morale = PersistentUtils.ReadInt(reader);
		m_persistentShipCrewManager.WageRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.FoodRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.DrinkRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		CrewRecruited.Clear();
		for (Int32 i = PersistentUtils.ReadInt(reader), loadID = 0; loadID < i; ++loadID)
		{
			m_persistentShipCrewManager.CrewRecruited.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewMemberData);
            if(m_persistentShipCrewManager.CrewRecruited[loadID] == null)
            {
                m_persistentShipCrewManager.CrewRecruited[loadID] = ShipCrewMemberData.Empty;
            }
		}

        int version = PersistentUtils.ReadInt(reader);
        m_persistentShipCrewManager.NextSupplyTick.Load(reader, version);

        m_persistentShipCrewManager.m_dockedState = (ShipDockedState)PersistentUtils.ReadEnum(reader, typeof(ShipDockedState));
    }

    /// <summary>
    /// Layout without the docked state or location; both keep their current values.
    /// </summary>
    private void LoadVersion3(BinaryReader reader)
    {
        m_persistentShipCrewManager.Morale = PersistentUtils.ReadInt(reader);
        m_persistentShipCrewManager.WageRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
        m_persistentShipCrewManager.FoodRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
        m_persistentShipCrewManager.DrinkRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
        CrewRecruited.Clear();
        for (Int32 i = PersistentUtils.ReadInt(reader), loadID = 0; loadID < i; ++loadID)
        {
            m_persistentShipCrewManager.CrewRecruited.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewMemberData);
            if(m_persistentShipCrewManager.CrewRecruited[loadID] == null)
            {
                m_persistentShipCrewManager.CrewRecruited[loadID] = ShipCrewMemberData.Empty;
            }
        }
        
        int version = PersistentUtils.ReadInt(reader);
        m_persistentShipCrewManager.NextSupplyTick.Load(reader, version);
    }

	/// <summary>
	/// Layout with only morale, rates and recruited crew; the supply tick is left as it was.
	/// </summary>
	private void LoadVersion2(BinaryReader reader)
	{
		m_persistentShipCrewManager.Morale = PersistentUtils.ReadInt(reader);
		m_persistentShipCrewManager.WageRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.FoodRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.DrinkRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		CrewRecruited.Clear();
		for (Int32 i = PersistentUtils.ReadInt(reader), loadID = 0; loadID < i; ++loadID)
		{
			m_persistentShipCrewManager.CrewRecruited.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewMemberData);
            if(m_persistentShipCrewManager.CrewRecruited[loadID] == null)
            {
                m_persistentShipCrewManager.CrewRecruited[loadID] = ShipCrewMemberData.Empty;
            }
		}
	}


	/// <summary>
	/// Oldest layout: an extra int sits between the drink rate and the crew count.
	/// </summary>
	private void LoadVersion1(BinaryReader reader)
	{
		m_persistentShipCrewManager.Morale = PersistentUtils.ReadInt(reader);
		m_persistentShipCrewManager.WageRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.FoodRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
		m_persistentShipCrewManager.DrinkRate = (ShipSupplyRate)PersistentUtils.ReadEnum(reader, typeof(ShipSupplyRate));
        // Read only to move past that int; its value is not used.
        PersistentUtils.ReadInt(reader);
		CrewRecruited.Clear();
		for (Int32 i = PersistentUtils.ReadInt(reader), loadID = 0; loadID < i; ++loadID)
		{
			m_persistentShipCrewManager.CrewRecruited.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipCrewMemberData);
            if(m_persistentShipCrewManager.CrewRecruited[loadID] == null)
            {
                m_persistentShipCrewManager.CrewRecruited[loadID] = ShipCrewMemberData.Empty;
            }
		}
	}

	/// <summary>
	/// Turning this off removes the on-screen debug block at once; turning it on lets OnyxUpdate
	/// redraw it every frame.
	/// </summary>
	public bool ShowDebugInfo
	{
		get
		{
			return m_ShowDebugInfo;
		}

		set
		{
			if(!value)
			{
				UIDebug.Instance.RemoveText("ShipCrewDebug");
			}
			
			m_ShowDebugInfo = value;
		}
	}
	#region Unity Functions
	/// <summary>
	/// Schedules the first supply deduction for the next dawn and hooks game reset and level load
	/// and unload, which create and clear crew objects.
	/// </summary>
	protected override void InitializeDefaultValues()
	{
		base.InitializeDefaultValues();

		NextSupplyTick = InitializeSupplyTime(1);

		GameState.OnReset.Subscribe(OnGameStateReset);
		GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
		GameState.OnLevelUnload.Subscribe(OnLevelUnload);
	}

	/// <summary>
	/// The time jump hook is added here and removed in OnyxDestroy; WorldTime is checked there
	/// because it may already be gone on shutdown.
	/// </summary>
	protected override void OnyxAwake()
	{
		base.OnyxAwake();
		WorldTime.Instance.OnTimeJump.Subscribe(OnTimeJump);
	}

	/// <summary>
	/// Skips all work while a game is loading, so deductions never run against half-loaded state.
	/// </summary>
	protected override void OnyxUpdate()
	{
		if (GameState.IsLoading)
		{
			return;
		}

		if (!s_loaded)
        {
			//if we are coming from a save load, refresh our state
            NextSupplyTick = InitializeSupplyTime(1);
            s_loaded = true;
        }

		if(ShowDebugInfo)
		{
			DisplayDebugInfo();
		}

		GameDateTime currentTime = WorldTime.Instance.CurrentTime;

		//we may run this several times if this update loop was skipped for some reason. so tolerate multiple days passing, but only deduct dailies once
		bool hasDeductedDailies = false;
		// When several days have passed, for example after a long skipped stretch, the loop
		// advances the tick one day per pass. Wages, food and drink are still charged only on the
		// first pass.
		while (NextSupplyTick < currentTime)
		{
			if (!hasDeductedDailies)
			{
				hasDeductedDailies = true;

				// Wages are charged whenever the ship is not docked at a city, which covers both
				// sailing and anchoring at a landing.
				if (DockedState != ShipDockedState.AtCity)
				{
					DeductWages();
				}

				// Food, drink, the daily morale check and crew survival apply only while sailing.
				// DeductWages has already run by this point, so FinalizeDayAtSea sees today's wage
				// flag.
				if (DockedState == ShipDockedState.Sailing)
				{
					DeductDailyFood();
					DeductDailyDrink();
					FinalizeDayAtSea();

					Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
					sourceShip.UpdateCrewSurvival();
				}
			}
			NextSupplyTick += GameTimeInterval.FromDays(1);
		}
		// Calls the time jump handler every frame with this frame's elapsed world time, so repairs
		// advance as time passes normally.
		OnTimeJump(WorldTime.Instance.FrameWorldTime, WorldTimeJumpType.Default);
	}

	protected override void OnyxDestroy()
	{
		base.OnyxDestroy();

		GameState.OnReset.UnsubscribeSafe(OnGameStateReset);
		GameState.OnLevelLoaded.UnsubscribeSafe(OnLevelLoaded);
		GameState.OnLevelUnload.UnsubscribeSafe(OnLevelUnload);

        if(WorldTime.Instance)
		{
			WorldTime.Instance.OnTimeJump.UnsubscribeSafe(OnTimeJump);
		}
	}

	/// <summary>
	/// Repairs advance for any jump except DefaultNoRest.
	/// </summary>
	private void OnTimeJump(GameTimeInterval time, WorldTimeJumpType jumpType)
	{
		if (jumpType != WorldTimeJumpType.DefaultNoRest)
		{
			ShipManager.Instance.UpdateRepairs(time);
		}
	}

	public ShipDockedState DockedState { get { return m_dockedState; } }
	public WorldMapLocationGameData DockedLocation { get { return m_dockedLocation; } }
	/// <summary>
	/// Docks at a city when the location's map has a city, otherwise at a landing. The state is set
	/// before the location is stored, so SetDockedState runs while DockedLocation still holds the
	/// previous value.
	/// </summary>
	public void SetDockedLocation(WorldMapLocationGameData location)
	{
		SetDockedState(DataObject.IsNullOrEmpty(UICityMapManager.GetCityForMap(location as MapGameData)) ? ShipDockedState.AtLanding : ShipDockedState.AtCity);
		m_dockedLocation = location;
	}

	/// <summary>
	/// Reports to analytics only on a real change. Entering AtCity repairs the ship, rebalances
	/// supplies and updates injured characters every time it is called with AtCity, even if already
	/// docked there.
	/// </summary>
	public void SetDockedState(ShipDockedState state)
	{
        if (state != m_dockedState && AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.WorldMapShipState(state);
        }

		if (state == ShipDockedState.AtCity)
		{
			ShipManager.Instance.UpdateRepairsAll();
			ShipManager.Instance.RebalanceSupplies();
			SevereInjuryManager.Instance.UpdateInjuredCharactersAll();
		}
		m_dockedState = state;
        
        UpdateAudioTravelState();
	}

	/// <summary>
	/// Sets the world map travel audio state and parameter as follows: docked is 1, anchored is 0,
	/// sailing is 2 and walking is 3. Any other docked state throws.
	/// </summary>
	public void UpdateAudioTravelState()
	{
		switch (m_dockedState)
		{
			case ShipDockedState.AtCity:
				GlobalAudioManager.Instance.SetState("world_map_travel_mode", "docked");
				GlobalAudioManager.Instance.SetParameter("world_map_travel_mode", 1);
				break;

			case ShipDockedState.AtLanding:
				GlobalAudioManager.Instance.SetState("world_map_travel_mode", "anchored");
				GlobalAudioManager.Instance.SetParameter("world_map_travel_mode", 0);
				break;

			case ShipDockedState.Sailing:
				// With no world map player the mode counts as walking, which gives the walking
				// state and parameter 3.
				var mode = WorldMapPlayer.Instance ? WorldMapPlayer.Instance.CurrentTransitMode : WorldMapTransitMode.Walking;
				GlobalAudioManager.Instance.SetState("world_map_travel_mode", mode == WorldMapTransitMode.Sailing ? "sailing" : "walking");
				GlobalAudioManager.Instance.SetParameter("world_map_travel_mode", mode == WorldMapTransitMode.Sailing ? 2 : 3);
				break;

			default:
				throw new NotImplementedException("ShipDockedState '" + m_dockedState + "'");
		}
	}

	/// <summary>
	/// Schedules the next supply deduction from the current time and replaces both crew object maps
	/// with empty ones.
	/// </summary>
	public void ResetGameState()
	{
		NextSupplyTick = InitializeSupplyTime(1);

		m_crewObjectMap = new Dictionary<ShipCrewMember, GameObject>();
		m_crewObjectsToDestroy = new Dictionary<ShipCrewMember, GameObject>();
	}

	public bool HasBeenRecruited(ShipCrewMemberData crewMember)
	{
		return CrewRecruited.Contains(crewMember);
	}

	public GameObject GetCrewMemberObject(ShipCrewMember crewMember)
	{
		GameObject returnValue;
		m_crewObjectMap.TryGetValue(crewMember, out returnValue);
		return returnValue;
	}

	/// <summary>
	/// Scans the first five entries of MoraleStates and returns the first whose minimum the current
	/// morale meets, so entries must be ordered from highest minimum to lowest. For example, with
	/// minimums 80, 60, 40, 20 and 1, a morale of 45 yields index 2.
	/// </summary>
	public MoraleStateType GetCurrentMoraleState()
	{
		MoraleStateType returnValue = MoraleStateType.Count;
		for (int i = 0; i < 5; i++)
		{
			if (Morale >= GlobalShipSettingsGameData.Instance.MoraleStates[i].MinimumMorale)
			{
				returnValue = (MoraleStateType)i;
				break;
			}
		}

		return returnValue;
	}

	public ShipMoraleState GetCurrentMoraleStateData()
	{
		MoraleStateType moraleState = GetCurrentMoraleState();
		return GlobalShipSettingsGameData.Instance.MoraleStates[(int)moraleState];
	}

	/// <summary>
	/// Counts active crew on the active ship; AdjustMorale and SetMorale do nothing when this is
	/// false.
	/// </summary>
	public bool HasCrewOnShip()
	{
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		return sourceShip.GetActiveCrewCount(null) > 0;
	}

	public void AdjustMorale(OnyxInt value, string reason = null)
	{
		AdjustMorale(value, reason, false);
	}

	/// <param name="log">
	/// True if makes a console log entry
	/// </param>
	public void AdjustMorale(OnyxInt value, string reason, bool log)
	{
		if (!HasCrewOnShip())
		{
			return;
		}

		if (log)
		{
			LogMorale(value);
		}

		Morale = Mathf.Clamp(Morale + (int)value, 1, 100);
		UIShipResourceNotificationManager.PostNotification(new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "icon_ship_morale"), GuiStringTable.GetText(3709), value, reason);
		OnShipMoraleChanged.Trigger();

		// Runs after the change, so the low morale tutorial fires on the step that lands in the
		// Mutinous state and on any later change while morale stays there.
		if(GetCurrentMoraleState() == MoraleStateType.Mutinous)
		{
			// Must be in a mutiny level!
			TutorialManager.STriggerTutorialsOfType(TutorialEventType.LowMorale);
		}
	}

	/// <summary>
	/// Clamps the same way as AdjustMorale but posts no notification and raises no event.
	/// </summary>
	public void SetMorale(int value)
	{
		if (HasCrewOnShip())
		{
			Morale = value;
			Morale = Mathf.Clamp(Morale, 1, 100);
		}
	}

	/// <summary>
	/// Picks the loss or gain message by sign and prints the absolute size; a zero change prints
	/// nothing.
	/// </summary>
	static void LogMorale(OnyxInt value)
	{
		if (value < 0)
		{
			string MoraleMessage = GuiStringTable.FormatWithLinks(3148, OnyxInt.Abs(value).ToStringObfuscate());
			Console.AddMessage(MoraleMessage, null, Scripts.ConsoleNotifyColor, ConsoleState.Both);
		}
		else if (value > 0)
		{
			string MoraleMessage = GuiStringTable.FormatWithLinks(3147, value.ToStringObfuscate());
			Console.AddMessage(MoraleMessage, null, Scripts.ConsoleNotifyColor, ConsoleState.Both);
		}
	}

	/// <summary>
	/// Tags one random speaking crew member, other than the captain or a reserve, with the
	/// specified GUID at index. Crew already tagged for that index are skipped, and nothing happens
	/// if no one qualifies.
	/// </summary>
	public void SpecifyRandomActiveCrewMember(int index)
	{
		if (index < 0 || index >= SpecialCharacterInstanceID.s_specifiedGuids.Length)
		{
			throw new IndexOutOfRangeException("Specified index must be in range [0, " + SpecialCharacterInstanceID.s_specifiedGuids.Length + "). Actual: " + index);
		}

		List<ShipCrewMember> potentialCrewMembers = new List<ShipCrewMember>();
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();

		// Search for a unspecified crew member.
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			if (crewMember.AssignedJob == ShipCrewJobType.Reserve || crewMember.AssignedJob == ShipCrewJobType.Captain)
			{
				continue;
			}

			if (!SpecialCharacterInstanceID.IsSpecified(this.GetCrewMemberObject(crewMember), index))
			{
				if (crewMember.IsSpeaker)
				{
					potentialCrewMembers.Add(crewMember);
				}
			}
		}

		if (potentialCrewMembers.Count > 0)
		{
			ShipCrewMember crewMember = OEIRandom.Element(potentialCrewMembers);
			SpecialCharacterInstanceID.Add(this.GetCrewMemberObject(crewMember), SpecialCharacterInstanceID.s_specifiedGuids[index]);
		}
	}

	/// <summary>
	/// Like SpecifyRandomActiveCrewMember but limited to one job and without the captain and
	/// reserve filter; returns whether anyone was tagged.
	/// </summary>
	public bool SpecifyRandomCrewJobMember(ShipCrewJobType jobType, int index)
	{
		if (index < 0 || index >= SpecialCharacterInstanceID.s_specifiedGuids.Length)
		{
			throw new IndexOutOfRangeException("Specified index must be in range [0, " + SpecialCharacterInstanceID.s_specifiedGuids.Length + "). Actual: " + index);
		}

		List<ShipCrewMember> potentialCrewMembers = new List<ShipCrewMember>();
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();

		// Search for a unspecified crew member.
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers(jobType))
		{
			if (!SpecialCharacterInstanceID.IsSpecified(this.GetCrewMemberObject(crewMember), index))
			{
				if (crewMember.IsSpeaker)
				{
					potentialCrewMembers.Add(crewMember);
				}
			}
		}

		if (potentialCrewMembers.Count > 0)
		{
			ShipCrewMember crewMember = OEIRandom.Element(potentialCrewMembers);
			SpecialCharacterInstanceID.Add(this.GetCrewMemberObject(crewMember), SpecialCharacterInstanceID.s_specifiedGuids[index]);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Candidates must have a live object, be a speaker, be untagged for index and pass the
	/// conditional expression evaluated on their object. When no one qualifies, the GUID at index
	/// is cleared so it names no one.
	/// </summary>
	public bool SpecifyRandomCrewMemberWithExpression(ConditionalExpression expression, int index)
	{
		if (index < 0 || index >= SpecialCharacterInstanceID.s_specifiedGuids.Length)
		{
			throw new IndexOutOfRangeException("Specified index must be in range [0, " + SpecialCharacterInstanceID.s_specifiedGuids.Length + "). Actual: " + index);
		}

		List<GameObject> potentialCrewMembers = new List<GameObject>();
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();

		// Search for a unspecified crew member who passes the expression.
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			GameObject crewObject = GetCrewMemberObject(crewMember);

			if (crewObject == null)
			{
				continue;
			}

			if (!SpecialCharacterInstanceID.IsSpecified(this.GetCrewMemberObject(crewMember), index))
			{
				if (crewMember.IsSpeaker)
				{
					if (ScriptManager.EvaluateExpression(expression, crewObject))
					{
						potentialCrewMembers.Add(crewObject);
					}
				}
			}
		}

		if (potentialCrewMembers.Count > 0)
		{
			// We're using the guid for our own purposes, so we don't need to lookup the object.
			GameObject crewMember = OEIRandom.Element(potentialCrewMembers);
			// Tags by the object's instance GUID rather than through the crew lookup used by the
			// other two methods.
			SpecialCharacterInstanceID.Add(InstanceID.GetObjectID(crewMember), SpecialCharacterInstanceID.s_specifiedGuids[index]);
			return true;
		}
		else
		{
			SpecialCharacterInstanceID.Remove(SpecialCharacterInstanceID.s_specifiedGuids[index]);
		}
		return false;
	}

	/// <summary>
	/// A count of zero returns before any message. Otherwise the player and every crew member not
	/// in reserve gain the same number of tales.
	/// </summary>
	public void AddSailorTalesToActiveCrew(int count)
	{
		if (count == 0)
		{
			return;
		}

		//since general sailor tales have no character name, we don't color it
		Console.AddMessage(GuiStringTable.Format(4141, IntUtils.ToStringObfuscate(count)), null, Scripts.ConsoleNotifyColor, ConsoleState.Both);

		//add tales to player
		GameState.PlayerCharacter.AddSailorTales(count);

		//add tales to active crew
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			if (crewMember.AssignedJob != ShipCrewJobType.Reserve)
			{
				crewMember.AddSailorTales(count);
			}
		}
	}

	/// <summary>
	/// The player character gets the tales directly. Anyone else must be in the live crew map; an
	/// unknown object still gets the console message but gains nothing.
	/// </summary>
	public void AddSailorTalesToCrewMember(GameObject crewObject, int count)
	{
		//since sailor tales are gained through character's they must be person-specific, so we color/link it
		Console.AddMessage(GuiStringTable.FormatWithLinks(3146, CharacterStatsUtility.Name(crewObject), IntUtils.ToStringObfuscate(count)), null, Scripts.ConsoleNotifyColor, ConsoleState.Both);

		if (crewObject == GameState.PlayerCharacter.gameObject)
		{
			GameState.PlayerCharacter.AddSailorTales(count);
		}
		else
		{
			ShipCrewMember shipCrewMember = GetShipCrewMemberForObject(crewObject);
			if (shipCrewMember != null)
			{
				shipCrewMember.AddSailorTales(count);
			}
		}
	}

	public ShipCrewMember GetShipCrewMemberForObject(GameObject crewObject)
	{
		foreach (KeyValuePair<ShipCrewMember, GameObject> kvp in m_crewObjectMap)
		{
			if (kvp.Value == crewObject)
			{
				return kvp.Key;
			}
		}
		return null;
	}

	public ShipCrewMember GetShipCrewMemberByData(ShipCrewMemberData data)
	{
		foreach (KeyValuePair<ShipCrewMember, GameObject> kvp in m_crewObjectMap)
		{
			if (kvp.Key.CrewMemberData == data)
			{
				return kvp.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// The GUID is first passed through InstanceID.GetObjectID so it compares equal to the crew
	/// members' stored object GUIDs.
	/// </summary>
	public ShipCrewMember GetShipCrewMemberByInstanceId(Guid objectGuid)
	{
		// Respect uniqueness contract of objects
		objectGuid = InstanceID.GetObjectID(objectGuid);

		foreach (KeyValuePair<ShipCrewMember, GameObject> kvp in m_crewObjectMap)
		{
			if (kvp.Key.CrewObjectGuid == objectGuid)
			{
				return kvp.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// Picks at random among crew of the active ship whose objects have not spawned yet.
	/// </summary>
	public ShipCrewMember GetUnspawnedActiveCrewMember()
	{
		List<ShipCrewMember> unspawned = new List<ShipCrewMember>();

		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			if (!crewMember.HasSpawned)
			{
				unspawned.Add(crewMember);
			}
		}
		return OEIRandom.Element(unspawned);
	}

	public ShipCrewMember GetUnspawnedActiveCrewMember(ShipCrewJobType jobType)
	{
		List<ShipCrewMember> unspawned = new List<ShipCrewMember>();

		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers(jobType))
		{
			if (!crewMember.HasSpawned)
			{
				unspawned.Add(crewMember);
			}
		}
		return OEIRandom.Element(unspawned);
	}

	/// <summary>
	/// Returns the first table entry whose day threshold the crew member has reached, so the table
	/// must list the harshest state first; null means no entry applies.
	/// </summary>
	public static ShipCrewSurvivalState GetCrewMemberHungerState(ShipCrewMember crewMember)
	{
		for (int i = 0; i < GlobalShipSettingsGameData.Instance.HungerSurvivalTable.Length; i++)
		{
			ShipCrewSurvivalState state = GlobalShipSettingsGameData.Instance.HungerSurvivalTable[i];
			if (crewMember.DaysWithoutFood >= state.MinimumDaysThreshold)
			{
				return state;
			}
		}
		return null;
	}

	/// <summary>
	/// Same as the hunger lookup but for days without drink.
	/// </summary>
	public static ShipCrewSurvivalState GetCrewMemberThirstIndex(ShipCrewMember crewMember)
	{
		for (int i = 0; i < GlobalShipSettingsGameData.Instance.ThirstSurvivalTable.Length; i++)
		{
			ShipCrewSurvivalState state = GlobalShipSettingsGameData.Instance.ThirstSurvivalTable[i];
			if (crewMember.DaysWithoutDrink >= state.MinimumDaysThreshold)
			{
				return state;
			}
		}
		return null;
	}

	/// <summary>
	/// The captain always works at 1. For others, the hunger and thirst decreases are both
	/// subtracted and the result is floored at 0. For example, decreases of 0.25 and 0.5 give 0.25,
	/// and decreases of 0.75 and 0.5 give 0.
	/// </summary>
	public static float GetCrewMemberSurvivalEfficiency(ShipCrewMember crewMember)
	{
		float returnValue = 1;

		if (crewMember.AssignedJob == ShipCrewJobType.Captain)
		{
			return returnValue;
		}

		ShipCrewSurvivalState hungerState = GetCrewMemberHungerState(crewMember);
		if (hungerState != null)
		{
			returnValue -= hungerState.EfficiencyDecrease;
		}

		ShipCrewSurvivalState thirstState = GetCrewMemberThirstIndex(crewMember);
		if (thirstState != null)
		{
			returnValue -= thirstState.EfficiencyDecrease;
		}

		returnValue = Mathf.Max(0, returnValue);
		return returnValue;
	}

	public int GetCrewTraitUnlockableCount(ShipCrewMember crewMember)
	{
		return GlobalShipSettingsGameData.Instance.GetCrewTraitLevel(crewMember.SailorTales);
	}

	public bool CrewMemberHasPersonality(GameObject crewObj, ShipCrewPersonalityGameData personality)
	{
		ShipCrewMember crewMember = GetShipCrewMemberForObject(crewObj);
		if (crewMember != null && !DataObject.IsNullOrEmpty(crewMember.CrewMemberData))
		{
			for (int i = 0; i < crewMember.CrewMemberData.Personality.Count; i++)
			{
				if (crewMember.CrewMemberData.Personality[i] == personality)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the duel state that is current at the time of the call.
	/// </summary>
	public bool ApplyRandomInjuriesToCrew(int count)
	{
		return ApplyRandomInjuriesToCrew(count, ShipDuelManager.Instance.CurrentState);
	}

	/// <summary>
	/// Tries crew in random order, each at most once, until count injuries land or everyone has
	/// been tried. A crew member who cannot take a new injury is dropped without using up the
	/// count, so fewer than count may be applied.
	/// </summary>
	public bool ApplyRandomInjuriesToCrew(int count, ShipDuelState duelState)
	{
		//returns true if any injury was applied

		bool didInjureAny = false;

		//list of crew which have not yet been checked to see if they can be injured (dead or at max injuries)
		List<ShipCrewMember> uncheckedCrew = new List<ShipCrewMember>();
		uncheckedCrew.AddRange(ShipManager.Instance.GetActivePlayerShip().GetCrewMembers());

		while (uncheckedCrew.Count > 0 && count > 0)
		{
			int index = OEIRandom.Index(uncheckedCrew.Count);
			ShipCrewMember shouldInjure = uncheckedCrew[index];

			bool injured = ApplyRandomInjuryToCrewman(shouldInjure, duelState);
			if (injured)
			{
				--count;
				didInjureAny = true;
			}
			uncheckedCrew.RemoveAt(index);
		}

		return didInjureAny;
	}

    /// <summary>
    /// Only injuries from the duel settings that the crew member does not already have can be
    /// picked. A null or empty pick means nothing was applied, and false is returned.
    /// </summary>
    public bool ApplyRandomInjuryToCrewman(ShipCrewMember crewMember, ShipDuelState duelState)
    {
        //returns true if successfully injured

        List<AfflictionGameData> potentialInjuries = new List<AfflictionGameData>();
        potentialInjuries.AddRange(ShipDuelSettingsGameData.Instance.Injuries);

        //remove any injuries that are already attached to the crewman
        for (int i = potentialInjuries.Count - 1; i >= 0; i--)
        {
            if (SevereInjuryManager.Instance.CharacterHasInjury(crewMember.CrewObjectGuid, potentialInjuries[i]))
            {
                potentialInjuries.RemoveAt(i);
            }
        }

        //pick a random injury and apply it
        AfflictionGameData injury = OEIRandom.Element(potentialInjuries);
        if (DataObject.IsNullOrEmpty(injury) == false)
        {
            SevereInjuryManager.Instance.AddInjury(crewMember.CrewObjectGuid, injury);

            // The injury is recorded in the duel summary and on the duel's player side only when a
            // duel with a player side is given.
            if (duelState != null && duelState.Player != null)
            {
                ShipDuelManager.Instance.AddCrewInjuryToSummary(crewMember, injury);
                duelState.Player.MarkCrewmanInjured(crewMember);
            }

            return true;
        }

        return false;
    }

	/// <summary>
	/// Kills only the first crew member on the active ship whose object GUID matches; no match does
	/// nothing.
	/// </summary>
	public void TryKillCrewMember(Guid character)
	{
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			if (crewMember.CrewObjectGuid == character)
			{
				KillCrewMember(crewMember);
				break;
			}
		}
	}

	public void TryKillCrewMember(GameObject gameObject)
	{
		ShipCrewMember crewMember = GetShipCrewMemberForObject(gameObject);
		if (crewMember != null)
		{
			KillCrewMember(crewMember);
		}
	}

	/// <summary>
	/// Drops the crew member's injuries, records the death in the combat summary when in a ship
	/// combat encounter, and destroys its item form, whether being dragged or stored. It then moves
	/// the live object to the pending destroy map and announces a job change to None.
	/// </summary>
	public void KillCrewMember(ShipCrewMember crewMember)
	{
		if (SevereInjuryManager.Instance)
		{
			SevereInjuryManager.Instance.RemoveCharacter(crewMember.CrewObjectGuid);
		}

		if (ShipDuelManager.IsInCombatEncounter())
		{
			GameObject crewObject = GetCrewMemberObject(crewMember);
			if (crewObject != null)
			{
				string name = CharacterStatsUtility.Name(crewObject);
				ShipDuelManager.Instance.AddCrewDeathToSummary(name, crewMember);
			}
		}

		if (crewMember.Location == Item.ItemLocation.Dragged)
		{
			UIGlobalInventory.Instance.DestroyItem();
		}
		else if (crewMember.StoredInventory != null)
		{
			crewMember.StoredInventory.DestroyItem(crewMember);
		}

		RemoveFromCrewMap(crewMember, true);
	}

	public bool IsCrewMember(GameObject gameObject)
	{
		return GetShipCrewMemberForObject(gameObject) != null;
	}

	public bool IsCrewMember(Guid guid)
	{
		foreach (KeyValuePair<ShipCrewMember, GameObject> kvp in m_crewObjectMap)
		{
			if (kvp.Key.CrewObjectGuid == guid)
			{
				return true;
			}
		}
		return false;
	}

	public void NotifyCrewMemberInjured()
	{
		this.AdjustMorale(this.OnSevereInjuryMoraleAdjustment, GuiStringTable.GetText(4467));
	}

	/// <summary>
	/// Stores the rate and notifies listeners; the rate takes effect at the next daily deduction.
	/// </summary>
	public void SetFoodRate(ShipSupplyRate rate)
	{
		FoodRate = rate;
		ShipCrewManager.OnSupplyRateChanged.Trigger(DailyResourceType.Food, rate);
	}

	public void SetDrinkRate(ShipSupplyRate rate)
	{
		DrinkRate = rate;
		ShipCrewManager.OnSupplyRateChanged.Trigger(DailyResourceType.Drink, rate);
	}

	public void SetWageRate(ShipSupplyRate rate)
	{
		WageRate = rate;
		ShipCrewManager.OnSupplyRateChanged.Trigger(DailyResourceType.Wages, rate);
	}

	public int GetDailyRepairUsage()
	{
		float repair = 27f;
		repair *= GlobalShipSettingsGameData.Instance.BaseRepairUnitUseRate;
		return Mathf.RoundToInt(repair);
	}

	public void GiveEncounterExperience(WorldMapEncounterGameData encounter)
	{
		GiveEncounterExperience(encounter, 1, 1);
	}

	/// <summary>
	/// Experience comes from the per-type table by encounter level, counted from 1. A level outside
	/// the table gives zero experience, so the inner call returns early, but sailor tales are still
	/// granted.
	/// </summary>
	public void GiveEncounterExperience(WorldMapEncounterGameData encounter, float xpMultiplier, float talesMultiplier)
	{
		if (DataObject.IsNullOrEmpty(encounter))
		{
			throw new ArgumentNullOrEmptyException("encounter");
		}

		int level = encounter.EncounterLevel;
		float experience = 0;
		ExperienceStructure[] experienceList = ExperienceTableGameData.Instance.WorldMapEncounterExperience[(int)encounter.EncounterType].ExperienceList;
		if (level <= experienceList.Length && level >= 1)
		{
			experience = experienceList[level - 1].TotalExperience;
		}
		experience *= xpMultiplier;

		GiveEncounterExperience(level, experience, false);
		// Tales are rounded down, so a multiplier of 0.5 on a reward of 3 gives 1 tale.
		AddSailorTalesToActiveCrew(Mathf.FloorToInt(talesMultiplier * encounter.SailorTalesReward));
	}

	/// <summary>
	/// Scales by the current morale state's multiplier and rounds up, so 1.5 times 101 gives 152.
	/// Every crew member gets the same amount.
	/// </summary>
	public void GiveEncounterExperience(int encounterLevel, float baseExperience, bool forceSummary = false)
	{
		float moraleMultiplier = GetCurrentMoraleStateData().ExperienceMultiplier;
		int experience = Mathf.CeilToInt(moraleMultiplier * baseExperience);

		if (experience == 0)
		{
			return;
		}

		Console.AddMessage(GuiStringTable.Format(3551, IntUtils.ToStringObfuscate(experience)), null, UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage), ConsoleState.Both);

		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			int oldLevel = crewMember.GetLevel();
			crewMember.AddExperience(experience);

			// Summary entries note whether this award raised the member's level.
			if(ShipDuelManager.IsInCombatEncounter() || forceSummary)
			{
				ShipDuelManager.Instance.AddCrewExperienceToSummary(crewMember, experience, crewMember.GetLevel() > oldLevel);
			}
		}
	}

	public int GetShipDefenderCount()
	{
		return m_shipDefenders.Count;

	}

	/// <summary>
	/// Returns the first defender in list order that has not spawned yet, or null when all have
	/// spawned.
	/// </summary>
	public ShipDefender GetUnspawnedShipDefemder()
	{
		for (int i = 0; i < m_shipDefenders.Count; i++)
		{
			if (!m_shipDefenders[i].HasSpawned)
			{
				return m_shipDefenders[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Rebuilds the list up to the active ship's defender count. Shuffled inactive party members
	/// who are available come first, then shuffled crew fill what remains. A null crew entry stops
	/// the filling.
	/// </summary>
	public void GenerateShipDefenders()
	{
		m_shipDefenders.Clear();

		Ship ship = ShipManager.Instance.GetActivePlayerShip();
		int defenderCount = ship.ShipData.Defenders;

		//get potential AVAILABLE party members and add them randomly (to minimize depletion)
		{
		PartyMemberData[] partyMembers = PartyManager.Instance.GetPartyMembersOfStatus(PartyMemberStatus.InactiveAvailable);
		partyMembers.Shuffle();
		for (int i = 0; i < partyMembers.Length && m_shipDefenders.Count < defenderCount; i++)
		{
			ShipDefender defender = new ShipDefender(partyMembers[i].PartyMemberReferenceGuid);
			m_shipDefenders.Add(defender);
		}
		}

		//then add CREW (last resort to minimize depletion...its a very inefficient guarantee filler)
		{
		List<ShipCrewMember> crewMembers = new List<ShipCrewMember>();
		crewMembers.AddRange(ship.GetCrewMembers());
		crewMembers.Shuffle();
		for (int i = 0; i < crewMembers.Count && m_shipDefenders.Count < defenderCount; i++)
		{
			ShipCrewMember crewMember = crewMembers[i];
			if (crewMember == null)
			{
				break;
			}

			ShipDefender defender = new ShipDefender(crewMember.GetUniqueID());
			m_shipDefenders.Add(defender);
		}
		}
	}

	public void ClearShipDefenders()
	{
		m_shipDefenders.Clear();
	}

	/// <summary>
	/// Only spawned defenders are compared, so a defender that has not spawned never matches.
	/// </summary>
	public bool IsShipDefender(GameObject obj)
	{
		for (int i = 0; i < m_shipDefenders.Count; i++)
		{
			if (m_shipDefenders[i].HasSpawned && m_shipDefenders[i].GetGameObject() == obj)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the next due time for the first of supplyDeductionsPerDay evenly spaced slots,
	/// starting at dawn. With one per day the slot is always the dawn hour, reached at its next
	/// occurrence.
	/// </summary>
	private GameDateTime InitializeSupplyTime(int supplyDeductionsPerDay)
	{
		if (supplyDeductionsPerDay <= 0)
		{
			throw new ArgumentException("supplyDeductionsPerDay must be greater than 0");
		}

		// Spacing between deductions in hours, for example 24 hours split over 2 gives 12.
		float hoursBetweenSchedule = WorldTime.Instance.HoursPerDay / (float)supplyDeductionsPerDay;

		float startHourTime = WorldTimeSettings.GetHourOfKeyTime(KeyTimeOfDay.Dawn);
		float startTime = GetNextScheduleHour(startHourTime, hoursBetweenSchedule);

		return WorldTime.Instance.CurrentTime.GetTimeOfNextHour(startTime);
	}

	/// <summary>
	/// Charges each crew member's daily wage, scaled by the wage rate and rounded up, while money
	/// lasts. A wage of 3 at Half costs ceil(1.5) = 2. Anyone who cannot be paid costs nothing but
	/// marks wages short for the day.
	/// </summary>
	private void DeductWages()
	{
		PlayerInventory inventory = GameState.PlayerCharacter.Inventory;
		float modifier = GetModifierForSupplyRate(WageRate);
		int moraleAdjustment = 0;

		m_outOfResourceToday[(int)DailyResourceType.Wages] = false;
		OnyxInt playerMoney = inventory.Money;

		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			int wage = Mathf.CeilToInt(crewMember.GetDailyWage() * modifier);
			if (playerMoney >= wage)
			{
				// moraleAdjustment collects the total paid as a negative number; it is shown in
				// the currency notification and used for the low funds check.
				moraleAdjustment -= wage;
				playerMoney -= wage;
			}
			else
			{
				m_outOfResourceToday[(int)DailyResourceType.Wages] = true;
			}
		}

		inventory.Money = playerMoney;

		UIShipResourceNotificationManager.PostNotification(new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.GameSystemIcons, "icon_ship_currency"),GuiStringTable.GetText(3563), moraleAdjustment);
		if(m_outOfResourceToday[(int)DailyResourceType.Wages])
		{
			TutorialManager.STriggerTutorialsOfType(TutorialEventType.NoRations);
		}
		else if(inventory.Money < -moraleAdjustment * 2)
		{
			TutorialManager.STriggerTutorialsOfType(TutorialEventType.LowRations);
		}
	}

	private void DeductDailyFood()
	{
		DeductDailySupply(DailyResourceType.Food);
	}

	private void DeductDailyDrink()
	{
		DeductDailySupply(DailyResourceType.Drink);
	}

	/// <summary>
	/// Consumes one day's usage from the food or drink stock. If the stock is smaller than the
	/// usage, nothing is eaten, the day is marked short and the crew are not marked as fed.
	/// </summary>
	private void DeductDailySupply(DailyResourceType supplyType)
	{
		BaseInventory inventory = (supplyType == DailyResourceType.Drink) ? GameState.PlayerCharacter.Inventory.ShipDrinkInventory : GameState.PlayerCharacter.Inventory.ShipFoodInventory;
		int numPeopleAlive = ShipManager.Instance.GetActivePlayerShip().GetDailyUsage(supplyType, null);
		if (inventory.GetItemCount() < numPeopleAlive)
		{
			m_outOfResourceToday[(int)supplyType] = true;
			TutorialManager.STriggerTutorialsOfType(TutorialEventType.NoRations);
		}
		else
		{
			m_itemCountBuffer.Clear();
			// Clearing the buffer first means it holds only this deduction's item counts when the
			// notifications are built below.
			AverageValue averageMoraleBonus = DeductItems(inventory, numPeopleAlive);
			m_outOfResourceToday[(int)supplyType] = false;

			Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
			foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
			{
				crewMember.SetHasHadResourceToday(supplyType);
			}

			// Builds the item name list that becomes the morale reason, and posts one notification
			// per item type with its negative count.
			string itemList = string.Empty;
			foreach (KeyValuePair<ItemGameData, int> pair in m_itemCountBuffer)
			{
				itemList = TextUtils.Join(GuiStringTable.Comma(), itemList, IDisplayNameUtilities.GetName(pair.Key));

				UIShipResourceNotificationManager.PostNotification(pair.Key, pair.Value);
			}

			// Warns when the stock left would not cover two more days at today's usage.
			if (inventory.GetItemCount() < numPeopleAlive * 2)
			{
				TutorialManager.STriggerTutorialsOfType(TutorialEventType.LowRations);
			}

			// Morale moves by the consumed items' average morale bonus, rounded up, so an average
			// of 1.5 gives 2.
			AdjustMorale(Mathf.CeilToInt((float)averageMoraleBonus), itemList);
		}
	}

	/// <summary>
	/// Repair maps to the Supply branch with the Repair supply type. Every other resource maps to
	/// its abstracted type; those branches never read the second argument.
	/// </summary>
	public void DeductSupply(DailyResourceType supplyType, OnyxInt amount)
	{
		if (supplyType == DailyResourceType.Repair)
		{
            DeductSupply(AbstractedShipSupplyType.Supply, ShipSupplyType.Repair, amount);
        }
		else
		{
			DeductSupply(supplyType.GetShipSupplyType(), ShipSupplyType.Count, amount);
        }
    }

    public void DeductSupply(AbstractedShipSupplyType metaType, ShipSupplyType supplyType, OnyxInt amount)
	{
		switch (metaType)
		{
			case AbstractedShipSupplyType.Wages:
				// Wage deductions take money directly and floor it at 0 instead of going negative.
				GameState.PlayerCharacter.Money = OnyxInt.Max(0, GameState.PlayerCharacter.Money - amount);
				break;
			case AbstractedShipSupplyType.Food:
			case AbstractedShipSupplyType.Drink:
                {
					BaseInventory inventory = (metaType == AbstractedShipSupplyType.Drink) ? GameState.PlayerCharacter.Inventory.ShipDrinkInventory : GameState.PlayerCharacter.Inventory.ShipFoodInventory;
					// Pops items until the amount is reached or the inventory is empty; the morale
					// average it returns is not used here.
					DeductItems(inventory, amount);
				}
				break;
            case AbstractedShipSupplyType.Morale:
                AdjustMorale(amount, string.Empty);
                break;
            case AbstractedShipSupplyType.Supply:
                ShipManager.Instance.AdjustSupplyCount(supplyType, -amount);
                break;
            default:
                throw new System.NotImplementedException();
        }
    }

	/// <summary>
	/// Destroys up to count items from the front of the inventory, stopping early if it empties. It
	/// averages the ship morale bonus of the consumables among them and adds one negative count per
	/// item to m_itemCountBuffer. Non-consumable items are removed but add nothing to the average.
	/// </summary>
	private AverageValue DeductItems(BaseInventory from, OnyxInt count)
	{
		AverageValue averageValue = default(AverageValue);

		for (int i = 0; i < count; ++i)
		{
			Item item = from.PopFirstItem();
			if (item == null)
			{
				break;
			}

			ConsumableGameData consumable = item.ItemData as ConsumableGameData;
			if (consumable != null)
			{
				averageValue.Add(consumable.ShipMoraleBonus);
			}

			if (m_itemCountBuffer.ContainsKey(item.ItemData))
			{
				--m_itemCountBuffer[item.ItemData];
			}
			else
			{
				m_itemCountBuffer[item.ItemData] = -1;
			}

			item.Destroy();
		}

		return averageValue;
	}

	/// <summary>
	/// Repair and any other type have no rate and return None.
	/// </summary>
	public ShipSupplyRate GetSupplyRate(DailyResourceType supplyType)
	{
		switch (supplyType)
		{
			case DailyResourceType.Drink:
				return DrinkRate;
			case DailyResourceType.Food:
				return FoodRate;
			case DailyResourceType.Wages:
				return WageRate;
			default:
				return ShipSupplyRate.None;
		}
	}

	/// <summary>
	/// Applies each table's morale entry for today's rate, or its None entry and shortage text when
	/// that resource ran short. Then every injured crew member who is not the captain or in reserve
	/// costs SevereInjuryDailyMoraleAdjustment.
	/// </summary>
	private void FinalizeDayAtSea()
	{
		if (m_outOfResourceToday[(int)DailyResourceType.Wages])
		{
			AdjustMorale(WageRateMoraleAdjustment[(int)ShipSupplyRate.None], GuiStringTable.GetText(3933));
		}
		else
		{
			AdjustMorale(WageRateMoraleAdjustment[(int)WageRate], GuiStringTable.GetShipWagesRateString(WageRate));
		}
		if (m_outOfResourceToday[(int)DailyResourceType.Food])
		{
			AdjustMorale(FoodRateMoraleAdjustment[(int)ShipSupplyRate.None], GuiStringTable.GetText(3931));
		}
		else
		{
			AdjustMorale(FoodRateMoraleAdjustment[(int)FoodRate], GuiStringTable.GetShipRationsRateString(FoodRate));
		}
		if (m_outOfResourceToday[(int)DailyResourceType.Drink])
		{
			AdjustMorale(DrinkRateMoraleAdjustment[(int)ShipSupplyRate.None], GuiStringTable.GetText(3932));
		}
		else
		{
			AdjustMorale(DrinkRateMoraleAdjustment[(int)DrinkRate], GuiStringTable.GetShipRationsRateString(DrinkRate));
		}
		Ship sourceShip = ShipManager.Instance.GetActivePlayerShip();
		foreach (ShipCrewMember crewMember in sourceShip.GetCrewMembers())
		{
			if (SevereInjuryManager.Instance && crewMember.AssignedJob != ShipCrewJobType.Captain && crewMember.AssignedJob != ShipCrewJobType.Reserve)
			{
				List<AfflictionGameData> injuries = SevereInjuryManager.Instance.GetInjuries(crewMember.CrewObjectGuid);
				if (injuries.Count > 0)
				{
					AdjustMorale(SevereInjuryDailyMoraleAdjustment, GuiStringTable.Format(2586, IDisplayNameUtilities.GetName(crewMember), GuiStringTable.GetText(4466)));
				}
			}
		}
	}

	/// <summary>
	/// Walks forward from startTime in steps until it passes the current hour, wrapping once past
	/// the end of the day. With 24 hour days, dawn at 6 and steps of 12: at hour 10 it returns 18,
	/// and at hour 20 it goes 6, 18, 30, which wraps to 6.
	/// </summary>
	private float GetNextScheduleHour(float startTime, float hoursBetweenSchedule)
	{
		float currentHour;
		GameDateTime currentTime = WorldTime.Instance.CurrentTime;
		currentHour = currentTime.GetTimeAsHours();

		float scheduleHour = startTime;
		while (currentHour > scheduleHour)
		{
			scheduleHour += hoursBetweenSchedule;
			if (scheduleHour > WorldTime.Instance.HoursPerDay)
			{
				scheduleHour -= WorldTime.Instance.HoursPerDay;
				break;
			}
		}

		return scheduleHour;
	}

	private void AddToCrewMap(ShipCrewMember crewMember, ShipCrewJobType crewJob, ShipCrewJobType prevJob)
	{
		OnCrewMemberJobChanged.Trigger(crewMember, crewJob, prevJob);
	}

	/// <summary>
	/// Moves the live object, if any, to the pending destroy map so it can be reclaimed or
	/// destroyed on level unload. The crew member's current job is reported as the previous job
	/// when triggerNotice is set.
	/// </summary>
	private void RemoveFromCrewMap(ShipCrewMember crewMember, bool triggerNotice)
	{
		GameObject crewObject = null;
		if (m_crewObjectMap.ContainsKey(crewMember))
		{
			crewObject = m_crewObjectMap[crewMember];
			m_crewObjectsToDestroy.Add(crewMember, crewObject);
			m_crewObjectMap.Remove(crewMember);
		}

		ShipCrewJobType prevJob = crewMember.AssignedJob;
		if (triggerNotice)
		{
			OnCrewMemberJobChanged.Trigger(crewMember, ShipCrewJobType.None, prevJob);
		}
	}

	/// <summary>
	/// Death when base constitution is below the state's modifier times the days past its
	/// threshold. With a modifier of 2, 8 days and a threshold of 3 the limit is 10, so
	/// constitution 9 dies and 10 survives.
	/// </summary>
	public static bool CheckCrewDeath(ShipCrewMember crewMember, ShipCrewSurvivalState survivalState, int daysWithoutResource)
	{
		int constitution = crewMember.CrewMemberData.CharacterStats.BaseConstitution;
		return constitution < survivalState.DeathConstitutionModifier * (daysWithoutResource - survivalState.MinimumDaysThreshold);
	}

	public float GetModifierForSupplyRate(DailyResourceType supplyType)
	{
		return GetModifierForSupplyRate(GetSupplyRate(supplyType));
	}

	/// <summary>
	/// Multiplier applied to daily wages: None 0, Half 0.5, Normal 1, Double 2. Any other rate
	/// throws.
	/// </summary>
	public float GetModifierForSupplyRate(ShipSupplyRate rate)
	{
		switch (rate)
		{
			case ShipSupplyRate.None:
				return 0f;
			case ShipSupplyRate.Half:
				return 0.5f;
			case ShipSupplyRate.Normal:
				return 1.0f;
			case ShipSupplyRate.Double:
				return 2.0f;
			default:
				throw new System.NotImplementedException();
		}
	}

	/// <summary>
	/// The active ship creates its crew objects and the defenders are regenerated. The crew root
	/// container is then active only on sea maps or maps that have ship crew.
	/// </summary>
	public void CreateCrewMemberGameObjects()
	{
		ShipManager.Instance.GetActivePlayerShip().CreateCrewObjects(null);
		GenerateShipDefenders();

		RootObjectContainer container = RootObjectContainer.CreateShipCrewRootObjectContainerInstance();
		if (container)
		{
			if (GameState.Instance && (GameState.Instance.CurrentMapIsSeaMap || GameState.Instance.CurrentMapHasShipCrew))
			{
				container.gameObject.SetActive(true);
			}
			else
			{
				container.gameObject.SetActive(false);
			}
		}
    }

	/// <summary>
	/// Clears the live map and destroys the crew root container, taking its children with it, then
	/// drops the defenders.
	/// </summary>
	public void ClearCrewMemberGameObjects()
	{
		m_crewObjectMap.Clear();

		RootObjectContainer container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.ShipCrew);
		if (container)
		{
			ResourceManager.DestroyGameObject(container.gameObject);
		}

		ClearShipDefenders();
    }

	/// <summary>
	/// Does nothing without the crew root container. A crew member still pending destruction gets
	/// its old object back, and one already mapped to a live object is left alone. Only otherwise
	/// is a new inactive object made from the prefab.
	/// </summary>
	public void CreateCrewMemberGameObject(ShipCrewMember crewMember)
	{
		RootObjectContainer container = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.ShipCrew);
		if (container)
		{
			GameObject newCrewObject = null;
			if (m_crewObjectsToDestroy.ContainsKey(crewMember))
			{
				newCrewObject = m_crewObjectsToDestroy[crewMember];
				if(!m_crewObjectMap.ContainsKey(crewMember))
				{
					m_crewObjectMap.Add(crewMember, newCrewObject);
				}
				m_crewObjectsToDestroy.Remove(crewMember);
				return;
			}

			if (m_crewObjectMap.TryGetValue(crewMember, out newCrewObject) && newCrewObject != null)
			{
				return;
			}

			GameObject objectPrefab = crewMember.CrewMemberData.GetPrefab();
			if (objectPrefab == null)
			{
				return;
			}

			newCrewObject = ResourceManager.InstantiateObject<GameObject>(objectPrefab, RootObjectContainer.ContainerType.LocalScene);
			if (newCrewObject)
			{
				newCrewObject.SetActive(false);

				InstanceID instanceID = newCrewObject.GetComponent<InstanceID>();
				if (instanceID)
				{
					// Gives the new object the crew member's stored GUID, so lookups by instance
					// ID and injury records keyed by that GUID match it.
					InstanceID.AssignGUID(instanceID, crewMember.CrewObjectGuid);
				}

				CharacterStats stats = newCrewObject.GetComponent<CharacterStats>();
				if (stats)
				{
					// When a game has been loaded, default values and starting progression are set
					// up before the saved experience is applied.
					if (GameState.LoadedGame)
					{
						stats.EnsureDefaultValuesSet();
						stats.HandleStartingProgression();
					}
					// Experience is set first, and then the character levels up to match it.
					stats.Experience = crewMember.Experience;
					stats.LevelUpToMaxPossibleLevel();

					if (SevereInjuryManager.Instance)
					{
						// Injuries are kept by GUID outside the object, so they are applied again
						// as status effects on each new object.
						List<AfflictionGameData> injuries = SevereInjuryManager.Instance.GetInjuries(crewMember.CrewObjectGuid);
						for (int i = 0; i < injuries.Count; i++)
						{
							if (stats.StatusEffectManager)
							{
								stats.StatusEffectManager.AddNewEffect(injuries[i], null, false, 1f, false);
							}
						}
					}
				}

				AssociateCrewMemberGameObject(crewMember, newCrewObject);
				container.ParentGameObjectToRootContainer(newCrewObject);
			}
		}
	}

	/// <summary>
	/// Adds the pair or overwrites an existing entry, so a crew member maps to at most one object.
	/// </summary>
	public void AssociateCrewMemberGameObject(ShipCrewMember crewMember, GameObject crewGameObject)
	{
		if (!m_crewObjectMap.ContainsKey(crewMember))
		{
			m_crewObjectMap.Add(crewMember, crewGameObject);
		}
		else
		{
			m_crewObjectMap[crewMember] = crewGameObject;
		}
	}

	/// <summary>
	/// Builds one block per job type, listing each slot's occupant with its level and an asterisk
	/// if injured, or NO ONE for an empty slot. Without an active ship type the whole text is "No
	/// Ship".
	/// </summary>
	private string GetShipCrewDebugValues()
	{
		string debugString = "Ship Crew:\n";

		if (ShipManager.Instance == null || ShipManager.Instance.ActiveShipType == null)
		{
			debugString = "No Ship";
			return debugString;
		}

		for (ShipCrewJobType jobType = ShipCrewJobType.None; (int)jobType < 10; ++jobType)
		{
			debugString += string.Format("{0}:\n", jobType.ToString());

			for (int index = 0; index < ShipManager.Instance.ActiveShipType.GetSlotCount(jobType); ++index)
			{
				var crew = ShipManager.Instance.GetActivePlayerShip().CrewLayout.GetCrewInSlot(new ShipCrewSlotKey(jobType, index));
				if (crew != null)
				{
					bool hasInjury = false;
					if (SevereInjuryManager.Instance)
					{
						List<AfflictionGameData> injuries = SevereInjuryManager.Instance.GetInjuries(crew.CrewObjectGuid);
						hasInjury = injuries.Count > 0;
					}

					debugString += string.Format("\t{0} ({1}){2}; ", crew.CrewMemberData.DebugName, crew.GetLevel(), hasInjury ? "*" : string.Empty);
				}
				else
				{
					debugString += string.Format("\tNO ONE; ");
				}
			}
			debugString += "\n";
		}

		return debugString;
	}

	private void DisplayDebugInfo()
	{
		UIDebug.Instance.SetText("ShipCrewDebug", GetShipCrewDebugValues(), Color.green);
		UIDebug.Instance.SetTextPosition("ShipCrewDebug", 0.025f, 0.975f, IUIWidgetPivot.TopLeft);
	}

	private void OnGameStateReset(GameState.ResetStyle style)
	{
		ClearCrewMemberGameObjects();
	}

	/// <summary>
	/// Crew objects exist on sea maps, maps with ship crew, or whenever a world map controller
	/// exists; on any other level they are cleared.
	/// </summary>
	private void OnLevelLoaded(string sceneName)
	{
		//ship-crew root object container/instance lifecycle hack?:
		if ((GameState.Instance != null && (GameState.Instance.CurrentMapIsSeaMap || GameState.Instance.CurrentMapHasShipCrew)) || WorldMapController.Instance != null)
		{
			CreateCrewMemberGameObjects();
		}
		else
		{
			ClearCrewMemberGameObjects();
		}

		if (ShowDebugInfo)
		{
			UIDebug.Instance.RemoveText("ShipCrewDebug");
		}
	}

	/// <summary>
	/// Unloading a world map while sailing docks the ship at the map being unloaded. Pending crew
	/// objects are then destroyed, since they were not reclaimed before the scene changed.
	/// </summary>
	private void OnLevelUnload(MapGameData gameData)
	{
		if (GameState.Instance.CurrentMap != null && GameState.Instance.CurrentMap.IsWorldMap() && WorldMapPlayer.Instance != null && WorldMapPlayer.Instance.CurrentTransitMode == WorldMapTransitMode.Sailing)
		{
			SetDockedLocation(gameData);
		}

		if (m_crewObjectsToDestroy != null)
		{
			foreach (KeyValuePair<ShipCrewMember, GameObject> kvp in m_crewObjectsToDestroy)
			{
				ResourceManager.DestroyGameObject(kvp.Value);
			}
			m_crewObjectsToDestroy.Clear();
		}
    }
    #endregion

    /// <summary>
    /// Runs after loading: it marks the static flag so OnyxUpdate skips its own first-time setup,
    /// and replaces the loaded supply tick with the next dawn after the current time.
    /// </summary>
    public void PostLoad()
    {
        s_loaded = true;

        NextSupplyTick = InitializeSupplyTime(1);
    }
}
}
