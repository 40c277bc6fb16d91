/*
 * Keeps the player's owned ship configurations, which one is active, the three-slot current and
 * spare supply pools, the repair timer and priority, and lists of triumphs, trophies and flags,
 * and writes and reads them through the save system. All saved values live in one nested
 * PersistentData instance and are reached through wrapper properties, so Save and LoadVersion1
 * work on a single object. A ship is acquired into the dictionary before it is activated;
 * activation fires OnActiveShipChanged and then moves supplies between the current and spare pools
 * to fit the new ship's capacity. AdjustSupplyCount and SetSupplyCount clamp changes and fire
 * OnShipSupplyChanged, while RebalanceSupplies edits the arrays directly with no events. Repairs
 * spend Repair supplies over game time according to the chosen priority.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;
using Game.GameData;
using Game.UI;

namespace Game
{
	// Stores all the player ship configurations and a pointer to the active player ship.
	[Serializable]
	public class ShipManager : SingletonBehavior<ShipManager>, IPersistentData, IPersistentDataJson
	{

    /// <summary>
    /// Written by GetSaveVersion and handed back to Load as its version; Load accepts only 1, so
    /// raising this needs a matching case and loader there.
    /// </summary>
    public const int SaveVersion = 1;

    /// <summary>
    /// Holds the version passed to Load, which selects the loader in its switch.
    /// </summary>
    [NonSerialized]
    private int m_loadVersion = 0;

    /// <summary>
    /// Returned by GetTypeID so the save system can tell this object's data apart.
    /// </summary>
    public static readonly Guid TypeID = new Guid("3cd77187-c2a9-4edc-92a4-b12b0b7b4f72");

    //This is its own class so that it can be hidden from the serialized awake calls.
    [Serializable]
    private class PersistentData
    {
		/// <summary>
		/// Each field is NonSerialized, so only the explicit Save and Load methods persist them;
		/// the supply arrays start empty and ValidateSupplyArrays grows them to length 3 on first
		/// supply access.
		/// </summary>
		[NonSerialized]
		public float RepairUnitTimeRemaining;
		[NonSerialized]
		public ShipRepairPriorityType PlayerShipRepairPriority;
		[NonSerialized]
		public ShipGameData m_activeShipType = ShipGameData.Empty;
		[NonSerialized]
		public int[] CurrentSupplies = new int[0];
		[NonSerialized]
		public int[] SpareSupplies = new int[0];
		[NonSerialized]
		public Dictionary<ShipGameData, ShipConfiguration> m_ships = new Dictionary<ShipGameData, ShipConfiguration>();
		[NonSerialized]
		public List<ShipTriumphGameData> Triumphs = new List<ShipTriumphGameData>();
		[NonSerialized]
		public List<ShipTrophyGameData> Trophies = new List<ShipTrophyGameData>();
		[NonSerialized]
		public List<ShipUpgradeGameData> AvailableFlags = new List<ShipUpgradeGameData>();
		[NonSerialized]
		public bool m_displayTriumphs = true;
    }

    /// <summary>
    /// Single holder of all saved state; the wrapper properties below read and write through it.
    /// </summary>
    [HideInInspector]
    private PersistentData m_persistentShipManager = new PersistentData();

    // Game Events
		public static readonly OnyxEvent<ShipRepairPriorityType> OnRepairPriorityChanged = new OnyxEvent<ShipRepairPriorityType>();
		/// <summary>
		/// Fired by SetSupplyCount with the supply type that was set.
		/// </summary>
		public static readonly OnyxEvent<ShipSupplyType> OnShipSupplyChanged = new OnyxEvent<ShipSupplyType>();
		/// <summary>
		/// Fired by ActivateShip and PostLoad with the new active ship.
		/// </summary>
		public static readonly OnyxEvent<ShipGameData> OnActiveShipChanged = new OnyxEvent<ShipGameData>();
		/// <summary>
		/// Fired only when DisplayTriumphs actually changes value.
		/// </summary>
		public static readonly OnyxEvent<bool> OnDisplayTriumphsChanged = new OnyxEvent<bool>();
		public static readonly OnyxEvent<ShipCrewJobType> OnShipCrewChanged = new OnyxEvent<ShipCrewJobType>();

    [Tooltip("The ship that the player starts the game with.")]
    public ShipGameDataReference StartingShip;

    /// <summary>
    /// Used instead of StartingShip by OnyxAwake when GameState.BackerBetaMode is set.
    /// </summary>
    [Tooltip("The ship that the player starts the game with.")]
    public ShipGameDataReference BackerBetaStartingShip;

		[Tooltip("The scene that represents the deck of the player's ship.")]
		public MapGameDataReference PlayerShipScene;

    public bool DrawGameTreeDebug = false;
    [Tooltip("Game tree depth for the AI to search. WARNING: can hang your game.")]
    public int AiSearchDepth = 4;
    [Tooltip("Use a cache to detect repeated states in the game tree?")]
    public bool AiUseTranspositionCache = true;

    private int[] m_gameTreeGuiActiveNodes = new int[1];
    private List<int>[] m_gameTreeGuiVisibleNodes = new List<int>[1];
    private Dictionary<int, string> m_cachedNodeLabels = new Dictionary<int, string>();

		/// <summary>
		/// Saving and Loading
		/// </summary>
		public virtual Guid GetTypeID(){ return TypeID; }
		public virtual int GetSaveVersion(){ return SaveVersion; }
		public virtual void PreSave(){ }
		public virtual bool ShouldSave(){ return true; }
		/// <summary>
		/// Binary layout, in order: active ship ID, current supplies count and values, spare
		/// supplies count and values, repair timer, repair priority, ship count, all ship IDs, then
		/// each configuration as version, type ID and body, then the triumph, trophy and flag ID
		/// lists each prefixed by its count, and finally the display flag. LoadVersion1 reads the
		/// same sequence, so any change here must be mirrored there.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
    {
      // Save the active ship type.
      if (m_persistentShipManager.m_activeShipType != null)
        PersistentUtils.WriteGuid(writer, m_persistentShipManager.m_activeShipType.ID);

      else
        PersistentUtils.WriteGuid(writer, Guid.Empty);

      // Save the current ship supplies.
      if (CurrentSupplies == null)
        PersistentUtils.WriteInt(writer, 0);

      else
      {
        // The count goes first so the loader can size the array before reading values; a null
        // array was written as count 0 above.
        PersistentUtils.WriteInt(writer, CurrentSupplies.Length);
        for (int i = 0; i < CurrentSupplies.Length; ++i)
          PersistentUtils.WriteInt(writer, CurrentSupplies[i]);
      }

      // Save the spare ship supplies.
      if (SpareSupplies == null)
        PersistentUtils.WriteInt(writer, 0);

      else
      {
        PersistentUtils.WriteInt(writer, SpareSupplies.Length);
        for (int i = 0; i < SpareSupplies.Length; ++i)
          PersistentUtils.WriteInt(writer, SpareSupplies[i]);
      }

			PersistentUtils.WriteFloat(writer, RepairUnitTimeRemaining);
			PersistentUtils.WriteEnum(writer, PlayerShipRepairPriority);

      // Save the number of ships.
      PersistentUtils.WriteInt(writer, m_ships.Count);

      // Save the ship GameData IDs in a random access buffer.
      foreach (ShipGameData shipGameData in m_ships.Keys)
        PersistentUtils.WriteGuid(writer, shipGameData.ID);

      // Save the configurations using IPersistentGuid pattern.
      foreach (ShipConfiguration configuration in m_ships.Values)
      {
        // Dictionary Keys and Values enumerate in the same order, so the i-th configuration here
        // pairs with the i-th ID written above, and LoadVersion1 rebuilds the dictionary by that
        // index.
        PersistentUtils.WriteInt(writer, configuration.GetSaveVersion());
        PersistentUtils.WriteGuid(writer, configuration.GetTypeID());

        // PreSave is called just before each configuration writes itself.
        configuration.PreSave();
        configuration.Save(writer);
      }

      // Save the triumphs.
      PersistentUtils.WriteInt(writer, m_persistentShipManager.Triumphs.Count);
      // Only IDs are stored; the loader resolves them back to game data through ResourceManager.
      for (int i = 0; i < m_persistentShipManager.Triumphs.Count; ++i)
        PersistentUtils.WriteGuid(writer, m_persistentShipManager.Triumphs[i].ID);

      // Save the trophies.
      PersistentUtils.WriteInt(writer, m_persistentShipManager.Trophies.Count);
      for (int i = 0; i < m_persistentShipManager.Trophies.Count; ++i)
        PersistentUtils.WriteGuid(writer, m_persistentShipManager.Trophies[i].ID);

      // Save the owned flags.
      PersistentUtils.WriteInt(writer, m_persistentShipManager.AvailableFlags.Count);
      for (int i = 0; i < m_persistentShipManager.AvailableFlags.Count; ++i)
        PersistentUtils.WriteGuid(writer, m_persistentShipManager.AvailableFlags[i].ID);

      // Save the display triumphs value.
      PersistentUtils.WriteBool(writer, m_persistentShipManager.m_displayTriumphs);

    }
    /// <summary>
    /// Emits comma-separated JSON fields in the same order as Save, each field after the first
    /// preceded by WriteJsonComma; no enclosing braces are written here.
    /// </summary>
    public virtual void SaveJson(StringBuilder writer)
    {

      // Save the active ship type.
      if (m_persistentShipManager.m_activeShipType != null)
        PersistentUtils.WriteJsonGuid(writer, "m_activeShipType", m_persistentShipManager.m_activeShipType.ID);

      else
        PersistentUtils.WriteJsonGuid(writer, "m_activeShipType", Guid.Empty);

      PersistentUtils.WriteJsonComma(writer);

      // Save the current ship supplies.
      PersistentUtils.WriteJsonArrayBegin(writer, "CurrentSupplies");
      if (CurrentSupplies != null)
      {
        for (int i = 0; i < CurrentSupplies.Length; ++i)
        {
          // A comma before every element except the first keeps the array well formed; a null or
          // empty array yields an empty JSON array.
          if (i != 0)
            PersistentUtils.WriteJsonComma(writer);

          PersistentUtils.WriteJsonArrayValue(writer, CurrentSupplies[i].ToString());
        }
      }
      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);

      // Save the spare ship supplies.
      PersistentUtils.WriteJsonArrayBegin(writer, "SpareSupplies");
      if (SpareSupplies != null)
      {
        for (int i = 0; i < SpareSupplies.Length; ++i)
        {
          if (i != 0)
            PersistentUtils.WriteJsonComma(writer);

          PersistentUtils.WriteJsonArrayValue(writer, SpareSupplies[i].ToString());
        }
      }
      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "RepairUnitTimeRemaining", RepairUnitTimeRemaining);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonEnum(writer, "PlayerShipRepairPriority", PlayerShipRepairPriority);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "m_ships");

      // NEVER USE INDEX OF, it's a terrible hack and causes frame drops on get value from list.
      bool outerIsFirst = true;
      //Save the ship GameData IDs + the actual configuration objects.
      foreach (ShipGameData shipGameData in m_ships.Keys)
      {
        // Same first-element rule as the arrays, tracked with a flag because the foreach has no
        // index.
        if (outerIsFirst)
          outerIsFirst = false;

        else
          PersistentUtils.WriteJsonComma(writer);

        // Each ship is written as its ID paired with the configuration's ToString text, not its
        // binary Save form.
        PersistentUtils.WriteJsonKeyValuePair(writer, shipGameData.ID, m_ships[shipGameData].ToString());
      }

      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "Triumphs");

      // Saved the triumphs.
      for (int i = 0; i < m_persistentShipManager.Triumphs.Count; ++i)
      {
        if (i != 0)
          PersistentUtils.WriteJsonComma(writer);

        PersistentUtils.WriteJsonArrayValue(writer, m_persistentShipManager.Triumphs[i].ID.ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "Trophies");

      // Save the trophies.
      for (int i = 0; i < m_persistentShipManager.Trophies.Count; ++i)
      {
        if (i != 0)
          PersistentUtils.WriteJsonComma(writer);

        PersistentUtils.WriteJsonArrayValue(writer, m_persistentShipManager.Trophies[i].ID.ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "AvailableFlags");

      // Save the available flags.
      for (int i = 0; i < m_persistentShipManager.AvailableFlags.Count; ++i)
      {
        if (i != 0)
          PersistentUtils.WriteJsonComma(writer);

        PersistentUtils.WriteJsonArrayValue(writer, m_persistentShipManager.AvailableFlags[i].ID.ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);

      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonBool(writer, "m_displayTriumphs", m_persistentShipManager.m_displayTriumphs);

    }


    /// <summary>
    /// Registers with SaveLoadManager first, then dispatches on version; any version other than 1
    /// throws before any field is read.
    /// </summary>
    public virtual void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
	    
      switch (m_loadVersion)
      {
		    case 1: LoadVersion1(reader); break;
      default: throw new Exception("Invalid version number " + version + " passed into ShipManager.");
      }
    }

    public virtual void LoadJson(JsonTextReader jsonReader)
    {
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
    }

    /// <summary>
    /// Mirrors Save field for field. IDs that do not resolve become the type's Empty instance
    /// rather than null, so the lists and dictionary never hold null entries from loading.
    /// </summary>
    private void LoadVersion1(BinaryReader reader)
    {
      m_persistentShipManager.m_activeShipType = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipGameData;
      if (m_persistentShipManager.m_activeShipType == null)
        m_persistentShipManager.m_activeShipType = ShipGameData.Empty;

      int currentSuppliesCount = PersistentUtils.ReadInt(reader);
      // Reuses the existing array, creating or resizing it to the saved count; a saved count of 3
      // with a current length of 0 resizes to 3 before the values are read.
      if (m_persistentShipManager.CurrentSupplies == null)
        m_persistentShipManager.CurrentSupplies = new int[currentSuppliesCount];

      if (m_persistentShipManager.CurrentSupplies.Length != currentSuppliesCount)
        Array.Resize(ref m_persistentShipManager.CurrentSupplies, currentSuppliesCount);

      for (int i = 0; i < currentSuppliesCount; ++i)
        m_persistentShipManager.CurrentSupplies[i] = PersistentUtils.ReadInt(reader);

      int spareSuppliesCount = PersistentUtils.ReadInt(reader);
      if (m_persistentShipManager.SpareSupplies == null)
        m_persistentShipManager.SpareSupplies = new int[spareSuppliesCount];

      if (m_persistentShipManager.SpareSupplies.Length != spareSuppliesCount)
        Array.Resize(ref m_persistentShipManager.SpareSupplies, spareSuppliesCount);

      for (int i = 0; i < spareSuppliesCount; ++i)
        m_persistentShipManager.SpareSupplies[i] = PersistentUtils.ReadInt(reader);

		  m_persistentShipManager.RepairUnitTimeRemaining = PersistentUtils.ReadFloat(reader);
		  m_persistentShipManager.PlayerShipRepairPriority = (ShipRepairPriorityType)PersistentUtils.ReadEnum(reader, typeof(ShipRepairPriorityType));

      // Ships are rebuilt from scratch. IDs and configurations go into two lists because Save
      // wrote every ID before any configuration. The indexer assignment means two IDs resolving to
      // the same data, such as two unknown IDs both becoming ShipGameData.Empty, keep only the
      // later configuration.
      m_ships.Clear();

      int shipCount = PersistentUtils.ReadInt(reader);
      List<ShipGameData> shipGameDatas = new List<ShipGameData>();
      for (int i = 0; i < shipCount; ++i)
      {
        shipGameDatas.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipGameData);
        if (shipGameDatas[i] == null)
          shipGameDatas[i] = ShipGameData.Empty;
      }

      List<ShipConfiguration> shipConfigurations = new List<ShipConfiguration>();
      for (int i = 0; i < shipCount; ++i)
      {
        int version = PersistentUtils.ReadInt(reader);
        // The saved type ID picks the concrete ShipConfiguration class, which is created with its
        // parameterless constructor and then filled by its own Load using its own saved version.
        Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
        ShipConfiguration t = Activator.CreateInstance(type) as ShipConfiguration;
        t.Load(reader, version);

        shipConfigurations.Add(t);
      }

      //Now put the two lists together into the Dictionary.
      for (int i = 0; i < shipCount; ++i)    
        m_ships[shipGameDatas[i]] = shipConfigurations[i];

      // Clearing before the loop lets Triumphs[i] address the element just added; the same holds
      // for trophies and flags below.
      Triumphs.Clear();
      int triumphCount = PersistentUtils.ReadInt(reader);
      for (int i = 0; i < triumphCount; ++i)
      {
        m_persistentShipManager.Triumphs.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipTriumphGameData);
        if (m_persistentShipManager.Triumphs[i] == null)
          m_persistentShipManager.Triumphs[i] = ShipTriumphGameData.Empty;
      }

      Trophies.Clear();
      int trophyCount = PersistentUtils.ReadInt(reader);
      for (int i = 0; i < trophyCount; ++i)
      {
        m_persistentShipManager.Trophies.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipTrophyGameData);
        if (m_persistentShipManager.Trophies[i] == null)
          m_persistentShipManager.Trophies[i] = ShipTrophyGameData.Empty;
      }

      AvailableFlags.Clear();
      int availableFlagsCount = PersistentUtils.ReadInt(reader);
      for (int i = 0; i < availableFlagsCount; ++i)
      {
        m_persistentShipManager.AvailableFlags.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as ShipUpgradeGameData);
        if (m_persistentShipManager.AvailableFlags[i] == null)
          m_persistentShipManager.AvailableFlags[i] = ShipUpgradeGameData.Empty;
      }

      m_persistentShipManager.m_displayTriumphs = PersistentUtils.ReadBool(reader);
    }

		/// <summary>
		/// Changes go through ActivateShip, RemoveShip or loading.
		/// </summary>
		public ShipGameData ActiveShipType { get { return m_activeShipType; } }
		/// <summary>
		/// The setter fires OnDisplayTriumphsChanged only when the value differs, so repeated sets
		/// are silent.
		/// </summary>
		public bool DisplayTriumphs
		{
			get{ return m_displayTriumphs; }
			set
			{
				if(m_displayTriumphs != value)
				{
					m_displayTriumphs = value;
					OnDisplayTriumphsChanged.Trigger(m_displayTriumphs);
				}
			}
		}

		/// <summary>
		/// Forwards to the persistent holder so the rest of the class uses saved state by name
		/// without touching m_persistentShipManager directly.
		/// </summary>
		private ShipGameData m_activeShipType
		{
			get{ return m_persistentShipManager.m_activeShipType; }
			set{ m_persistentShipManager.m_activeShipType = value; }
		}

		/// <summary>
		/// Indexed by (int)ShipSupplyType; the array itself is returned, so callers writing into it
		/// bypass clamping and events.
		/// </summary>
		public int[] CurrentSupplies
		{
			get{ return m_persistentShipManager.CurrentSupplies; }
			set{ m_persistentShipManager.CurrentSupplies = value; }
		}

		public int[] SpareSupplies
		{
			get{ return m_persistentShipManager.SpareSupplies; }
			set{ m_persistentShipManager.SpareSupplies = value; }
		}

		public float RepairUnitTimeRemaining
		{
			get{ return m_persistentShipManager.RepairUnitTimeRemaining; }
			set{ m_persistentShipManager.RepairUnitTimeRemaining = value; }
		}

		public ShipRepairPriorityType PlayerShipRepairPriority
		{
			get{ return m_persistentShipManager.PlayerShipRepairPriority; }
			set{ m_persistentShipManager.PlayerShipRepairPriority = value; }
		}

		private Dictionary<ShipGameData, ShipConfiguration> m_ships
		{
			get{ return m_persistentShipManager.m_ships; }
			set{ m_persistentShipManager.m_ships = value; }
		}

		public List<ShipTriumphGameData> Triumphs
		{
			get{ return m_persistentShipManager.Triumphs; }
			set{ m_persistentShipManager.Triumphs = value; }
		}

		public List<ShipTrophyGameData> Trophies
		{
			get{ return m_persistentShipManager.Trophies; }
			set{ m_persistentShipManager.Trophies = value; }
		}

		public List<ShipUpgradeGameData> AvailableFlags
		{
			get{ return m_persistentShipManager.AvailableFlags; }
			set{ m_persistentShipManager.AvailableFlags = value; }
		}

		private bool m_displayTriumphs
		{
			get{ return m_persistentShipManager.m_displayTriumphs; }
			set{ m_persistentShipManager.m_displayTriumphs = value; }
		}
    
		/// <summary>
		/// Gives a fresh game its starting ship through ActivateShip, which also acquires it, fires
		/// the active-ship event and rebalances supplies. No ship is activated when the chosen
		/// reference is null or empty, and loading a save replaces this state afterwards.
		/// </summary>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();

      // Acquire the starting ship.
			ShipGameDataReference startingShipReference = StartingShip;
			if( GameState.BackerBetaMode )
				startingShipReference = BackerBetaStartingShip;
      if ( !DataReference.IsNullOrEmpty(startingShipReference) )
				ActivateShip(startingShipReference.Data);
		}

		/// <summary>
		/// LoadVersion1 sets the active ship with no side effects, so this registers it as the
		/// ActivePlayerShip special ID and fires OnActiveShipChanged for listeners.
		/// </summary>
		public void PostLoad()
		{
			SpecialGameDataID.Add(m_activeShipType, SpecialGameDataID.SpecialGameDataType.ActivePlayerShip );
			OnActiveShipChanged.Trigger(ActiveShipType);
    }

    /// <summary>
    /// Grows either array to at least three slots, with new slots at zero, so indexing by the first
    /// three supply types stays in range; longer arrays are left as they are.
    /// </summary>
    private void ValidateSupplyArrays()
    {

      if (CurrentSupplies.Length < 3)
        Array.Resize(ref m_persistentShipManager.CurrentSupplies, 3);

      if (SpareSupplies.Length < 3)
        Array.Resize(ref m_persistentShipManager.SpareSupplies, 3);
    }

		/// <summary>
		/// Routes the abstract category to its source: the food or drink inventory or the money of
		/// the player character, crew morale, or the ship supply arrays for Supply, the only case
		/// that uses supplyType. A missing player character or crew manager yields 0, and an
		/// unhandled category throws NotImplementedException.
		/// </summary>
		public OnyxInt GetCurrentSupplyCount(AbstractedShipSupplyType metaType, ShipSupplyType supplyType)
		{
			switch( metaType )
			{
				case AbstractedShipSupplyType.Food: return GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.ShipFoodInventory.GetItemCount() : 0;
				case AbstractedShipSupplyType.Drink: return GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.ShipDrinkInventory.GetItemCount() : 0;
				case AbstractedShipSupplyType.Supply: return GetCurrentSupplyCount(supplyType);
				case AbstractedShipSupplyType.Morale: return ShipCrewManager.Instance ? ShipCrewManager.Instance.Morale : 0;
				case AbstractedShipSupplyType.Wages: return GameState.PlayerCharacter ? GameState.PlayerCharacter.Money : 0;
			}
			throw new NotImplementedException();
		}
    
		/// <summary>
		/// Reads the current pool only; spare supplies are not counted.
		/// </summary>
		public int GetCurrentSupplyCount(ShipSupplyType supplyType)
		{
      ValidateSupplyArrays();

			var ret = CurrentSupplies[(int)supplyType];

      return ret;

		}

    /// <summary>
    /// Caps current plus spare at the given ship's capacity, which is what that ship could hold; 5
    /// current and 7 spare with a max of 10 gives 10.
    /// </summary>
    public int GetCurrentSupplyCountForShip(ShipGameData ship, ShipSupplyType supplyType)
    {
      ValidateSupplyArrays();

      int totalCountForShip = Mathf.Min( CurrentSupplies[(int)supplyType] + SpareSupplies[(int)supplyType], ship.GetMaxSupply(supplyType));

      return totalCountForShip;
    }

		/// <summary>
		/// Adds count (negative to remove) to the current pool, clamped between 0 and the active
		/// ship's max. It posts a UI notification with the amount actually applied and returns the
		/// part that did not fit. With max 10, old 8 and count +5: new 13, clamped 10, leftover 3,
		/// applied 2, returns 3. With old 2 and count -5: new -3, clamped 0, leftover -3, applied
		/// -2.
		/// </summary>
		public OnyxInt AdjustSupplyCount(ShipSupplyType supplyType, OnyxInt count)
		{
			ShipSupplyGameData shipSupplyGameData = CustomGameDataLookup.GetShipSupplyDataObject(supplyType);

			OnyxInt maxSupply = ActiveShipType.GetMaxSupply(supplyType);

			// Clamp the supply count to the range {0, "MaxSupply"}
			OnyxInt oldValue = GetCurrentSupplyCount(supplyType);
			OnyxInt newValue = oldValue + count;
			OnyxInt clampedValue = OnyxInt.Clamp(newValue, 0, maxSupply);

			OnyxInt leftover = newValue - clampedValue;
			OnyxInt applied = count - leftover;

      SetSupplyCount(supplyType, clampedValue);

			UIShipResourceNotificationManager.PostNotification( shipSupplyGameData.GetSpriteIcon(), IDisplayNameUtilities.GetName(shipSupplyGameData), applied );

      return leftover;
    }
    
    /// <summary>
    /// Sets the supplies.
    /// </summary>
    /// <param name="supplyType">Supply type.</param>
    /// <param name="count">Count.</param>
    public void SetSupplyCount(ShipSupplyType supplyType, OnyxInt count)
    {
      ValidateSupplyArrays();

      if (ActiveShipType != null)
        CurrentSupplies[(int)supplyType] = OnyxInt.Clamp(count, 0, ActiveShipType.GetMaxSupply(supplyType));
      else
        CurrentSupplies[(int)supplyType] = OnyxInt.Max(count, 0);

      OnShipSupplyChanged.Trigger(supplyType);
    }

    /// <summary>
    /// Acquiring first guarantees a configuration exists for the ship. The event fires before
    /// RebalanceSupplies, so listeners see the supply arrays before they are fitted to the new
    /// ship's capacity.
    /// </summary>
    public void ActivateShip(ShipGameData ship)
    {
			AcquireShip(ship);

			// Deactivate the old ship and activate the new one.
			m_activeShipType = ship;
			SpecialGameDataID.Add(ship, SpecialGameDataID.SpecialGameDataType.ActivePlayerShip);

      OnActiveShipChanged.Trigger(ActiveShipType);

      RebalanceSupplies();
    }

    /// <summary>
    /// For each of the first three supply types, fills the current pool up to the active ship's max
    /// from spares, or moves any excess above max into spares. Max 10, current 4, spare 9: diff 6
    /// and transfer 6, giving 10 current and 3 spare. Max 5, current 8: diff -3, giving 5 current
    /// and 3 more spare. No supply events fire.
    /// </summary>
    public void RebalanceSupplies()
    {
      ValidateSupplyArrays();

      for (ShipSupplyType i = 0; (int)i < 3; ++i)
      {
        int diff = ActiveShipType.GetMaxSupply(i) - CurrentSupplies[(int)i];
        if (diff > 0)
        {
          int transfer = Mathf.Min(diff, SpareSupplies[(int)i]);
          SpareSupplies[(int)i] -= transfer;
          CurrentSupplies[(int)i] += transfer;
        }
        else if (diff < 0)
        {
          int transfer = -diff;
          CurrentSupplies[(int)i] -= transfer;
          SpareSupplies[(int)i] += transfer;
        }
      }
		}

		/// <summary>
		/// Returns the existing configuration with no other effect when the ship is already owned.
		/// A new ship gets a default configuration with the global player captain and shows its own
		/// name only when that differs from the type name. Its default flag upgrades are added to
		/// AvailableFlags, and it is reported to analytics and achievements once.
		/// </summary>
		public ShipConfiguration AcquireShip(ShipGameData ship)
		{
			ShipConfiguration newShipConfig;

			if( !m_ships.TryGetValue(ship, out newShipConfig) )
			{
        // Create a new ship configuration that is default configured.
        newShipConfig = new ShipConfiguration(ship, GlobalShipSettingsGameData.Instance.PlayerCaptain);

				// By default, when we get a new ship, we will use the custom name, if there is one.
				newShipConfig.DisplayShipName = (ship.GetShipName() != ship.GetShipTypeName());

				foreach( ShipUpgradeItem flag in newShipConfig.GetUpgradesOfType(ShipUpgradeType.Flag) )
					AddFlag( flag.ShipUpgradeData );

        m_ships.Add(ship, newShipConfig);

        if (AnalyticsManager.Instance != null)
        {
          AnalyticsManager.Instance.ShipAcquired( newShipConfig );
        }
				
				if(AchievementTracker.Instance)
					AchievementTracker.Instance.IncrementTrackedStat(TrackedAchievementStat.NumBaseGameShipsAcquired);
			}
			
			return newShipConfig;
		}

    /// <summary>
    /// Removing an unowned or inactive ship leaves the active ship and its special ID untouched,
    /// and no event fires in either case.
    /// </summary>
    public void RemoveShip(ShipGameData ship)
    {
			// If we remove the active ship, we will set the active ship to null.
			// This lets us do our own checks for null ships and do some removal.
      if (m_ships.Remove(ship) && IsShipActive(ship))
      {
        m_activeShipType = null;
				SpecialGameDataID.Remove( SpecialGameDataID.SpecialGameDataType.ActivePlayerShip );
			}
    }

		public ShipConfiguration GetActivePlayerShip()
		{
			return GetPlayerShip( ActiveShipType );
		}

		/// <summary>
		/// Returns null when the ship is not owned, since TryGetValue leaves the out value at its
		/// default.
		/// </summary>
		public ShipConfiguration GetPlayerShip(ShipGameData shipData)
		{
			ShipConfiguration shipConfiguration;
			m_ships.TryGetValue( shipData, out shipConfiguration );
      return shipConfiguration;
		}

    public bool IsShipActive(ShipGameData ship)
    {
      return ActiveShipType == ship;
    }

    /// <summary>
    /// Returns the live dictionary value collection, so adding or removing ships while enumerating
    /// it throws.
    /// </summary>
    public IEnumerable<ShipConfiguration> GetPlayerShips()
    {
      return m_ships.Values;
    }

    /// <summary>
    /// Spends one repair unit each time a countdown of 3600 / BaseRepairUnitUseRate seconds runs
    /// out, so the rate is in units per hour of game time. With a rate of 2 the interval is 1800 s:
    /// 1800 remaining minus 4000 elapsed gives -2200, one unit brings it to -400, a second brings
    /// it to 1400, so two units are spent in one call. The timer resets to a full interval whenever
    /// repair is unneeded or supplies run out.
    /// </summary>
    public void UpdateRepairs(GameTimeInterval elapsedTime)
    {
      float repairUnitTime = (1.0f * 3600.0f) / GlobalShipSettingsGameData.Instance.BaseRepairUnitUseRate;

      //If the player doesn't need repair (hull and sail are at their max health) then just early out and reset this timer
      if (!PlayerShipNeedsRepair() || GetCurrentSupplyCount(ShipSupplyType.Repair) <= 0)
      {
        RepairUnitTimeRemaining = repairUnitTime;
        return;
      }

      RepairUnitTimeRemaining -= elapsedTime.TotalSeconds;

      while (RepairUnitTimeRemaining <= 0.0f)
      {
        UseRepairUnit(true);

        if (!PlayerShipNeedsRepair() || GetCurrentSupplyCount(ShipSupplyType.Repair) <= 0)
        {
          RepairUnitTimeRemaining = repairUnitTime;
          break;
        }

        // Adding the interval instead of resetting keeps the overshoot, so the leftover time is
        // not lost between calls.
        RepairUnitTimeRemaining += repairUnitTime;
      }

    }
    /// <summary>
    /// Spends as many repair units as the damage needs, up to the stock, in one call.
    /// </summary>
    public void UpdateRepairsAll()
    {
      UseRepairUnit(false);
    }

    /// <summary>
    /// Returns false without spending anything when no repair is needed, the active ship has no
    /// configuration, or no Repair supplies remain. Otherwise it heals one unit at a time until the
    /// stock or the damage runs out, or after one unit when useSingleUnit is set. It then deducts
    /// the units used through AdjustSupplyCount, which also posts a notification.
    /// </summary>
    public bool UseRepairUnit(bool useSingleUnit)
    {
      if (!PlayerShipNeedsRepair())
        return false;

      ShipConfiguration shipConfig;
      if (!m_ships.TryGetValue(ActiveShipType, out shipConfig))
        return false;

      int repairUnits = GetCurrentSupplyCount(ShipSupplyType.Repair);

      if (repairUnits <= 0)
        return false;

      // These attributes act as the maxima that current hull and sail health are healed toward.
      int shipHullHealth = GetActivePlayerShip().GetAttribute(ShipAttributeType.HullHealth);
      int shipSailHealth = GetActivePlayerShip().GetAttribute(ShipAttributeType.SailHealth);

      int repairUnitsUsed = 0;
      while ((repairUnitsUsed < repairUnits) && ((shipConfig.CurrentHullHealth < shipHullHealth) || (shipConfig.CurrentSailHealth < shipSailHealth)))
      {
        int healAmount = GlobalShipSettingsGameData.Instance.BaseRepairUnitHeal;
				
        if (PlayerShipRepairPriority == ShipRepairPriorityType.None)
        {
          // With no priority, a unit's heal is split: the rounded-up half goes to the hull if it
          // is damaged, and the rest goes to the sail. With a heal of 5, that is 3 to the hull and
          // 2 to the sail. If the hull is full the sail gets all 5; if the sail is full the hull
          // gets 3 and then 2.
          int splitHealAmount = Mathf.CeilToInt(healAmount / 2.0f);

          if (shipConfig.CurrentHullHealth < shipHullHealth)
          {
            shipConfig.CurrentHullHealth = Mathf.Min(shipHullHealth, shipConfig.CurrentHullHealth + splitHealAmount);
            healAmount -= splitHealAmount;
          }

          if (shipConfig.CurrentSailHealth < shipSailHealth)
            shipConfig.CurrentSailHealth = Mathf.Min(shipSailHealth, shipConfig.CurrentSailHealth + healAmount);
          else
            shipConfig.CurrentHullHealth = Mathf.Min(shipHullHealth, shipConfig.CurrentHullHealth + healAmount);
        }

        else if (PlayerShipRepairPriority == ShipRepairPriorityType.Hull)
        {
          // Hull priority spends the whole unit on the hull until it is full, then on the sail;
          // sail priority below does the reverse.
          if (shipConfig.CurrentHullHealth < shipHullHealth)
            shipConfig.CurrentHullHealth = Mathf.Min(shipHullHealth, shipConfig.CurrentHullHealth + healAmount);
          else if (shipConfig.CurrentSailHealth < shipSailHealth)
            shipConfig.CurrentSailHealth = Mathf.Min(shipSailHealth, shipConfig.CurrentSailHealth + healAmount);
        }

        else if (PlayerShipRepairPriority == ShipRepairPriorityType.Sail)
        {
          if (shipConfig.CurrentSailHealth < shipSailHealth)
            shipConfig.CurrentSailHealth = Mathf.Min(shipSailHealth, shipConfig.CurrentSailHealth + healAmount);
          else if (shipConfig.CurrentHullHealth < shipHullHealth)
            shipConfig.CurrentHullHealth = Mathf.Min(shipHullHealth, shipConfig.CurrentHullHealth + healAmount);
        }

        // A unit counts as used even when capping at max wastes part of its heal.
        repairUnitsUsed++;

        if (useSingleUnit)
          break;
      }
      
      //Remove all repair supplies after they have been "used" to repair the ship. 
      AdjustSupplyCount(ShipSupplyType.Repair, -1 * repairUnitsUsed);

      return true;
    }

    /// <summary>
    /// Returns false when there is no active ship or no configuration for it, so callers treat a
    /// missing ship as nothing to repair.
    /// </summary>
    public bool PlayerShipNeedsRepair()
    {
      ShipConfiguration shipConfig;
      if (ActiveShipType == null || !m_ships.TryGetValue(ActiveShipType, out shipConfig))
        return false;

      return shipConfig.NeedsRepair;
    }

    /// <summary>
    /// Takes one ammunition per cannon; with 3 in stock and 5 cannons the count drops to 0, and the
    /// leftover -2 returned by AdjustSupplyCount is not used.
    /// </summary>
    public void ReduceAmmoByCannonCount()
    {
      int cannonCount = GetActivePlayerShip().GetCannonCount();
      AdjustSupplyCount(ShipSupplyType.Ammunition, -cannonCount);
    }

    /// <summary>
    /// Setting through here fires OnRepairPriorityChanged; the PlayerShipRepairPriority setter
    /// stores the value without an event.
    /// </summary>
    public void SetPlayerShipRepairPriority(ShipRepairPriorityType priority)
    {
			PlayerShipRepairPriority = priority;
      OnRepairPriorityChanged.Trigger(priority);
    }

    /// <summary>
    /// Returns the active configuration's name wrapped in xg tags, or an empty string when the
    /// active ship has no configuration.
    /// </summary>
    public string GetPlayerShipName()
    {
      ShipConfiguration shipConfig;
      if (m_ships.TryGetValue(ActiveShipType, out shipConfig))
        return "<xg>" + shipConfig.ShipName + "</xg>";

      return string.Empty;
    }

    public void AddTriumph(ShipTriumphGameData triumph)
    {
			IListExtender.UniqueAdd( Triumphs, triumph );
    }

    public void AddTrophy(ShipTrophyGameData trophy)
    {
			IListExtender.UniqueAdd( Trophies, trophy );
    }

    /// <summary>
    /// Upgrades that are not flags are ignored.
    /// </summary>
    public void AddFlag(ShipUpgradeGameData flag)
    {
      if (flag.UpgradeType != ShipUpgradeType.Flag)
        return;

			IListExtender.UniqueAdd( AvailableFlags, flag );
    }

		/// <summary>
		/// Checks the player's stash inventory, not the upgrades installed on any ship.
		/// </summary>
		public bool HasAvailableUpgrade(ShipUpgradeGameData upgrade )
		{
			return GameState.PlayerCharacter.Inventory.StashInventory.Contains( upgrade );
		}
	}

}
