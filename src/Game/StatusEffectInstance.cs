/*
 * Runs one live status effect on a target: it keeps its saved state in a nested PersistentData
 * block, derives its duration and value from game data, overrides, trigger counts and stacked
 * copies, and applies, ticks and clears itself as time passes or events arrive. OnAdd binds target
 * and origin and handles affliction resistance and cancellation. OnStart then sets timing, applies
 * or ticks, and spawns child effects. OnUpdate, OnTurnStart and OnTurnEnd advance time and end in
 * CheckExpiration. PreSave turns references into GUIDs for Save, Load reads them back by version,
 * and PostLoad resolves them.
 */
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Game
{
  /// <summary>
  /// The interfaces let an instance act as the origin of its own child effects and as an icon,
  /// name, keyword and tooltip source. Stacking is one level deep: a top instance holds merged
  /// copies in m_stackedEffects, and each copy points back through StackedParent.
  /// </summary>
  [Serializable]
  public class StatusEffectInstance : OnyxObject, IGameDataInstance, IIcon, IDisplayName, IStatusEffectOrigin, IStatusEffectDisplayCommon, IAbilityTooltipContentLive, IKeywordSource, Onyx.IUniqueID, IStatusEffectOriginLite, IAbilityTooltipContent
  {
    /// <summary>
    /// Equals the highest case handled in Load and the literal returned by GetSaveVersion. Raising
    /// it means changing both and adding a matching LoadVersion method.
    /// </summary>
    public const int SaveVersion = 4;
    /// <summary>
    /// Returned by the GetTypeID override.
    /// </summary>
    public static readonly System.Guid TypeID = new System.Guid("adb5e913-c26c-41ff-81fa-4d4aa9ebd0b8");
    /// <summary>
    /// Shared scratch list used by OnAdd to collect affliction-resistance effects. It is cleared
    /// before and after each use, so it never holds references between calls.
    /// </summary>
    private static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
    /// <summary>
    /// Returned by GetKeywords when nothing has been cached, so callers get an empty sequence
    /// instead of null without a new allocation.
    /// </summary>
    private static IEnumerable<KeywordGameData> emptyKeywordEnum = Enumerable.Empty<KeywordGameData>();
    [HideInInspector]
    private StatusEffectInstance.PersistentData m_persistentStatusEffectInstance = new StatusEffectInstance.PersistentData();
    /// <summary>
    /// Chosen in OnStart. OnTimeElapsed advances TimeActive only for updates of this TimeType, and
    /// ApplyEffect locks the tactical turn only for EffectTime effects.
    /// </summary>
    private TimeType m_timeType = TimeType.EffectTime;
    /// <summary>
    /// Looping visual effect objects started by FireVisualEffect. ClearVisualEffects ends them and
    /// empties the list. One-shot effects are not kept here.
    /// </summary>
    protected List<GameObject> m_appliedFX = new List<GameObject>();
    [NonSerialized]
    protected List<StatusEffectInstance> m_childEffects = new List<StatusEffectInstance>();
    /// <summary>
    /// Instances merged into this one by StackEffect. They add to CalculateValue, receive the same
    /// updates and events, and are pruned by CheckExpiration when their own time runs out.
    /// </summary>
    protected List<StatusEffectInstance> m_stackedEffects = new List<StatusEffectInstance>();
    /// <summary>
    /// Result of the most recent CalculateValue. It is returned without recomputing while
    /// UseLastCalculatedValue is set and m_hasCachedCalculatedValue is true.
    /// </summary>
    private AdjustedValue m_cachedCalculatedValue = (AdjustedValue) 0.0f;
    [NonSerialized]
    private int m_loadVersion;
    /// <summary>
    /// Written only by RecalculateDuration. It is not saved; PostLoad recomputes it after
    /// references are restored.
    /// </summary>
    private float m_totalDuration;
    /// <summary>
    /// Created lazily by ChildEffects. The wrapper views the live list, so later additions and
    /// clears show through without rebuilding it.
    /// </summary>
    private ReadOnlyCollection<StatusEffectInstance> m_childEffectsReadOnly;
    /// <summary>
    /// Created lazily by StackedEffects. Like the child wrapper, it stays in sync with
    /// m_stackedEffects.
    /// </summary>
    private ReadOnlyCollection<StatusEffectInstance> m_stackedEffectsReadOnly;
    /// <summary>
    /// Records whether the effect has actually been cleared for suspension. UpdateSuspendState
    /// compares it with IsSuspended so that ClearEffect and ApplyEffect run only when the state
    /// changes, not on every Suspend call.
    /// </summary>
    private bool m_isEffectSuspended;
    /// <summary>
    /// Keywords that came from the origin, kept apart from game data keywords. PreSave stores them
    /// because the origin may not resolve after loading.
    /// </summary>
    private HashSet<KeywordGameData> m_cachedOriginKeywords;
    /// <summary>
    /// Union of game data keywords and origin keywords. It is null until the first keyword is
    /// cached, and HasKeyword and GetKeywords treat null as empty.
    /// </summary>
    private HashSet<KeywordGameData> m_allCachedKeywords;
    private bool m_hasCachedCalculatedValue;

    public StatusEffectInstance()
    {
    }

    public override Guid GetTypeID()
    {
      return StatusEffectInstance.TypeID;
    }

    /// <summary>
    /// Returns the literal 4, not SaveVersion. Save writes base.GetSaveVersion() as its first
    /// value, and that is the version each LoadVersion method passes to base.Load. The version for
    /// this class's own fields arrives as the Load argument and is not written by Save.
    /// </summary>
    public override int GetSaveVersion()
    {
      return 4;
    }

    /// <summary>
    /// This property and every one below it through m_serializedOriginCachedKeywords only forward
    /// to the same-named field of m_persistentStatusEffectInstance. That keeps each value in the
    /// block that Save, Load, PreSave and PostLoad work on.
    /// </summary>
    public StatusEffectGameData GameData
    {
      get
      {
        return this.m_persistentStatusEffectInstance.GameData;
      }
      set
      {
        this.m_persistentStatusEffectInstance.GameData = value;
      }
    }

    public Guid OriginID
    {
      get
      {
        return this.m_persistentStatusEffectInstance.OriginID;
      }
      set
      {
        this.m_persistentStatusEffectInstance.OriginID = value;
      }
    }

    public Guid TargetID
    {
      get
      {
        return this.m_persistentStatusEffectInstance.TargetID;
      }
      set
      {
        this.m_persistentStatusEffectInstance.TargetID = value;
      }
    }

    public bool IsApplied
    {
      get
      {
        return this.m_persistentStatusEffectInstance.IsApplied;
      }
      set
      {
        this.m_persistentStatusEffectInstance.IsApplied = value;
      }
    }

    public float TimeActive
    {
      get
      {
        return this.m_persistentStatusEffectInstance.TimeActive;
      }
      set
      {
        this.m_persistentStatusEffectInstance.TimeActive = value;
      }
    }

    /// <summary>
    /// Collects scaled time between ticks in UpdateTick, keeping the remainder after each full
    /// interval. On the turn-based path, OnTimeElapsed overwrites it with the time left over beyond
    /// one interval.
    /// </summary>
    protected float IntervalTimer
    {
      get
      {
        return this.m_persistentStatusEffectInstance.IntervalTimer;
      }
      set
      {
        this.m_persistentStatusEffectInstance.IntervalTimer = value;
      }
    }

    /// <summary>
    /// Number of ticks applied so far, incremented by ApplyTick. While it is zero, UpdateTick
    /// applies a tick at once instead of waiting a full interval.
    /// </summary>
    public int IntervalTicks
    {
      get
      {
        return this.m_persistentStatusEffectInstance.IntervalTicks;
      }
      set
      {
        this.m_persistentStatusEffectInstance.IntervalTicks = value;
      }
    }

    /// <summary>
    /// Set to the world's real play time in OnStart. ClearEffect raises the OnClear event only when
    /// this value is zero or more.
    /// </summary>
    public float ApplicationTime
    {
      get
      {
        return this.m_persistentStatusEffectInstance.ApplicationTime;
      }
      set
      {
        this.m_persistentStatusEffectInstance.ApplicationTime = value;
      }
    }

    /// <summary>
    /// Reflects m_childEffects only after PreSave has refilled it, and is read back into live
    /// objects only by PostLoad.
    /// </summary>
    protected List<Guid> ChildEffectIDs
    {
      get
      {
        return this.m_persistentStatusEffectInstance.ChildEffectIDs;
      }
      set
      {
        this.m_persistentStatusEffectInstance.ChildEffectIDs = value;
      }
    }

    /// <summary>
    /// Raised by OnTrigger and lowered by OffTrigger. RecalculateDuration scales the duration
    /// adjustment by it, and CalculateTriggerValue scales the value adjustment by it.
    /// </summary>
    private int TriggerCount
    {
      get
      {
        return this.m_persistentStatusEffectInstance.TriggerCount;
      }
      set
      {
        this.m_persistentStatusEffectInstance.TriggerCount = value;
      }
    }

    /// <summary>
    /// A nesting count: each Suspend adds one and each Unsuspend takes one away, and the effect
    /// counts as suspended while it is above zero.
    /// </summary>
    private int SuspendCount
    {
      get
      {
        return this.m_persistentStatusEffectInstance.SuspendCount;
      }
      set
      {
        this.m_persistentStatusEffectInstance.SuspendCount = value;
      }
    }

    /// <summary>
    /// Added to the total in RecalculateDuration, but only when that total is finite.
    /// </summary>
    private float BonusDuration
    {
      get
      {
        return this.m_persistentStatusEffectInstance.BonusDuration;
      }
      set
      {
        this.m_persistentStatusEffectInstance.BonusDuration = value;
      }
    }

    /// <summary>
    /// CalculateValue subtracts this from the value of DamageShield effects.
    /// </summary>
    public float GeneralTracker
    {
      get
      {
        return this.m_persistentStatusEffectInstance.GeneralTracker;
      }
      set
      {
        this.m_persistentStatusEffectInstance.GeneralTracker = value;
      }
    }

    /// <summary>
    /// Bit flags. The OverrideValue and DamageTypeOverride setters add UsesValue and
    /// UsesDamageTypeValue, and no code here removes them.
    /// </summary>
    private StatusEffectDataType OverriddenParameters
    {
      get
      {
        return this.m_persistentStatusEffectInstance.OverriddenParameters;
      }
      set
      {
        this.m_persistentStatusEffectInstance.OverriddenParameters = value;
      }
    }

    private float m_overrideValue
    {
      get
      {
        return this.m_persistentStatusEffectInstance.m_overrideValue;
      }
      set
      {
        this.m_persistentStatusEffectInstance.m_overrideValue = value;
      }
    }

    private bool OverriddenDuration
    {
      get
      {
        return this.m_persistentStatusEffectInstance.OverriddenDuration;
      }
      set
      {
        this.m_persistentStatusEffectInstance.OverriddenDuration = value;
      }
    }

    /// <summary>
    /// Kept at zero or more by the OverrideTotalDuration setter, and used only while
    /// OverriddenDuration is true.
    /// </summary>
    private float m_overrideTotalDuration
    {
      get
      {
        return this.m_persistentStatusEffectInstance.m_overrideTotalDuration;
      }
      set
      {
        this.m_persistentStatusEffectInstance.m_overrideTotalDuration = value;
      }
    }

    private DamageType m_overrideDamageType
    {
      get
      {
        return this.m_persistentStatusEffectInstance.m_overrideDamageType;
      }
      set
      {
        this.m_persistentStatusEffectInstance.m_overrideDamageType = value;
      }
    }

    /// <summary>
    /// Starts at -1 in PersistentData.
    /// </summary>
    public int BundleId
    {
      get
      {
        return this.m_persistentStatusEffectInstance.BundleId;
      }
      set
      {
        this.m_persistentStatusEffectInstance.BundleId = value;
      }
    }

    /// <summary>
    /// OnAdd resets this to 1. RecalculateDuration passes it to the game data's duration
    /// calculation.
    /// </summary>
    public float DurationScale
    {
      get
      {
        return this.m_persistentStatusEffectInstance.DurationScale;
      }
      set
      {
        this.m_persistentStatusEffectInstance.DurationScale = value;
      }
    }

    public Guid ParentEffectID
    {
      get
      {
        return this.m_persistentStatusEffectInstance.ParentEffectID;
      }
      set
      {
        this.m_persistentStatusEffectInstance.ParentEffectID = value;
      }
    }

    public Guid StackedParentID
    {
      get
      {
        return this.m_persistentStatusEffectInstance.StackedParentID;
      }
      set
      {
        this.m_persistentStatusEffectInstance.StackedParentID = value;
      }
    }

    protected List<Guid> StackedEffectIDs
    {
      get
      {
        return this.m_persistentStatusEffectInstance.StackedEffectIDs;
      }
      set
      {
        this.m_persistentStatusEffectInstance.StackedEffectIDs = value;
      }
    }

    /// <summary>
    /// Filled by PreSave from CachedGameDataOrigin and turned back into an object by PostLoad.
    /// </summary>
    private Guid GameDataOriginID
    {
      get
      {
        return this.m_persistentStatusEffectInstance.GameDataOriginID;
      }
      set
      {
        this.m_persistentStatusEffectInstance.GameDataOriginID = value;
      }
    }

    /// <summary>
    /// Filled by PreSave from m_cachedOriginKeywords. CacheKeywords reads it only when Origin is
    /// null, and then empties it, so it seeds the keyword cache once after a load.
    /// </summary>
    private List<KeywordGameData> m_serializedOriginCachedKeywords
    {
      get
      {
        return this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords;
      }
      set
      {
        this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords = value;
      }
    }

    /// <summary>
    /// Writes the fields in a fixed order that LoadVersion4 reads back exactly, so any change here
    /// has to be mirrored there. It reads the ID lists and the origin and target IDs as stored, so
    /// PreSave must run first to refresh them. A null GameData is written as Guid.Empty. Each list
    /// is written as its count followed by its items.
    /// </summary>
    public override void Save(BinaryWriter writer)
    {
      // This is the base class's version, not this class's. The LoadVersion methods read it back
      // and pass it to base.Load.
      PersistentUtils.WriteInt(writer, base.GetSaveVersion());
      base.Save(writer);
      if (m_persistentStatusEffectInstance.GameData != null)
        PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.GameData.ID);
      else
        PersistentUtils.WriteGuid(writer, Guid.Empty);
      PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.OriginID);
      PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.TargetID);
      PersistentUtils.WriteBool(writer, this.m_persistentStatusEffectInstance.IsApplied);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.TimeActive);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.IntervalTimer);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.IntervalTicks);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.ApplicationTime);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.ChildEffectIDs.Count);
      for (int index = 0; index < this.m_persistentStatusEffectInstance.ChildEffectIDs.Count; ++index)
        PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.ChildEffectIDs[index]);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.TriggerCount);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.SuspendCount);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.BonusDuration);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.GeneralTracker);
      PersistentUtils.WriteEnum(writer, m_persistentStatusEffectInstance.OverriddenParameters);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.m_overrideValue);
      PersistentUtils.WriteBool(writer, this.m_persistentStatusEffectInstance.OverriddenDuration);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.m_overrideTotalDuration);
      PersistentUtils.WriteEnum(writer, m_persistentStatusEffectInstance.m_overrideDamageType);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.BundleId);
      PersistentUtils.WriteFloat(writer, this.m_persistentStatusEffectInstance.DurationScale);
      PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.ParentEffectID);
      PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.StackedParentID);
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.StackedEffectIDs.Count);
      for (int index = 0; index < this.m_persistentStatusEffectInstance.StackedEffectIDs.Count; ++index)
        PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.StackedEffectIDs[index]);
      PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.GameDataOriginID);
      // Keywords are written as their game data IDs. This block comes last, and only LoadVersion4
      // reads it; LoadVersion3 stops at GameDataOriginID.
      PersistentUtils.WriteInt(writer, this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords.Count);
      for (int index = 0; index < this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords.Count; ++index)
        PersistentUtils.WriteGuid(writer, this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords[index].ID);
    }

    /// <summary>
    /// Writes the same fields as named JSON properties, in the same order as Save. A comma goes
    /// between fields but not after the last one. The three list fields become arrays of GUID
    /// strings.
    /// </summary>
    public override void SaveJson(StringBuilder writer)
    {
      base.SaveJson(writer);
      if (m_persistentStatusEffectInstance.GameData != null)
        PersistentUtils.WriteJsonGuid(writer, "GameData", this.m_persistentStatusEffectInstance.GameData.ID);
      else
        PersistentUtils.WriteJsonGuid(writer, "GameData", Guid.Empty);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonGuid(writer, "OriginID", this.m_persistentStatusEffectInstance.OriginID);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonGuid(writer, "TargetID", this.m_persistentStatusEffectInstance.TargetID);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonBool(writer, "IsApplied", this.m_persistentStatusEffectInstance.IsApplied);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "TimeActive", this.m_persistentStatusEffectInstance.TimeActive);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "IntervalTimer", this.m_persistentStatusEffectInstance.IntervalTimer);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonInt(writer, "IntervalTicks", this.m_persistentStatusEffectInstance.IntervalTicks);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "ApplicationTime", this.m_persistentStatusEffectInstance.ApplicationTime);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "ChildEffectIDs");
      for (int index = 0; index < this.m_persistentStatusEffectInstance.ChildEffectIDs.Count; ++index)
      {
        // A comma goes before every array item except the first, so three IDs come out as a, b, c.
        if (index != 0)
          PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentStatusEffectInstance.ChildEffectIDs[index].ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonInt(writer, "TriggerCount", this.m_persistentStatusEffectInstance.TriggerCount);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonInt(writer, "SuspendCount", this.m_persistentStatusEffectInstance.SuspendCount);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "BonusDuration", this.m_persistentStatusEffectInstance.BonusDuration);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "GeneralTracker", this.m_persistentStatusEffectInstance.GeneralTracker);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonEnum(writer, "OverriddenParameters", m_persistentStatusEffectInstance.OverriddenParameters);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "m_overrideValue", this.m_persistentStatusEffectInstance.m_overrideValue);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonBool(writer, "OverriddenDuration", this.m_persistentStatusEffectInstance.OverriddenDuration);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "m_overrideTotalDuration", this.m_persistentStatusEffectInstance.m_overrideTotalDuration);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonEnum(writer, "m_overrideDamageType", m_persistentStatusEffectInstance.m_overrideDamageType);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonInt(writer, "BundleId", this.m_persistentStatusEffectInstance.BundleId);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonFloat(writer, "DurationScale", this.m_persistentStatusEffectInstance.DurationScale);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonGuid(writer, "ParentEffectID", this.m_persistentStatusEffectInstance.ParentEffectID);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonGuid(writer, "StackedParentID", this.m_persistentStatusEffectInstance.StackedParentID);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "StackedEffectIDs");
      for (int index = 0; index < this.m_persistentStatusEffectInstance.StackedEffectIDs.Count; ++index)
      {
        if (index != 0)
          PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentStatusEffectInstance.StackedEffectIDs[index].ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonGuid(writer, "GameDataOriginID", this.m_persistentStatusEffectInstance.GameDataOriginID);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonArrayBegin(writer, "m_serializedOriginCachedKeywords");
      for (int index = 0; index < this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords.Count; ++index)
      {
        if (index != 0)
          PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonArrayValue(writer, this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords[index].ID.ToString());
      }
      PersistentUtils.WriteJsonArrayEnd(writer);
    }

    /// <summary>
    /// The version is stored before dispatch. Any version other than 1 to 4 throws, so a newer save
    /// format needs a new case here.
    /// </summary>
    public override void Load(BinaryReader reader, int version)
    {
      this.m_loadVersion = version;
      switch (this.m_loadVersion)
      {
        case 1:
          this.LoadVersion1(reader);
          break;
        case 2:
          this.LoadVersion2(reader);
          break;
        case 3:
          this.LoadVersion3(reader);
          break;
        case 4:
          this.LoadVersion4(reader);
          break;
        default:
          throw new Exception("Invalid version number " + version + " passed into StatusEffectInstance.");
      }
    }

    public override void LoadJson(JsonTextReader jsonReader)
    {
    }

    /// <summary>
    /// Reads the fields in exactly the order Save writes them. A GameData ID that does not resolve
    /// becomes StatusEffectGameData.Empty, so GameData is never null after loading; PostLoad then
    /// finds it empty and removes the effect. A keyword ID that does not resolve becomes
    /// KeywordGameData.Empty in the same way.
    /// </summary>
    private void LoadVersion4(BinaryReader reader)
    {
      base.Load(reader, PersistentUtils.ReadInt(reader));
      this.m_persistentStatusEffectInstance.GameData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as StatusEffectGameData;
      if (m_persistentStatusEffectInstance.GameData == null)
        this.m_persistentStatusEffectInstance.GameData = StatusEffectGameData.Empty;
      this.m_persistentStatusEffectInstance.OriginID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.TargetID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.IsApplied = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.TimeActive = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTimer = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTicks = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.ApplicationTime = PersistentUtils.ReadFloat(reader);
      // Lists are cleared before items are added so that loading into an instance that already
      // holds IDs does not append to them.
      this.ChildEffectIDs.Clear();
      int childEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < childEffectCount; ++index)
        this.m_persistentStatusEffectInstance.ChildEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.TriggerCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.SuspendCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.BonusDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.GeneralTracker = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenParameters = (StatusEffectDataType) PersistentUtils.ReadEnum(reader, typeof (StatusEffectDataType));
      this.m_persistentStatusEffectInstance.m_overrideValue = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenDuration = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.m_overrideTotalDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.m_overrideDamageType = (DamageType) PersistentUtils.ReadEnum(reader, typeof (DamageType));
      this.m_persistentStatusEffectInstance.BundleId = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.DurationScale = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.ParentEffectID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.StackedParentID = PersistentUtils.ReadGuid(reader);
      this.StackedEffectIDs.Clear();
      int stackedEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < stackedEffectCount; ++index)
        this.m_persistentStatusEffectInstance.StackedEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.GameDataOriginID = PersistentUtils.ReadGuid(reader);
      this.m_serializedOriginCachedKeywords.Clear();
      int keywordCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < keywordCount; ++index)
      {
        this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as KeywordGameData);
        if (this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords[index] == null)
          this.m_persistentStatusEffectInstance.m_serializedOriginCachedKeywords[index] = KeywordGameData.Empty;
      }
    }

    /// <summary>
    /// Same layout as version 4 but ends after GameDataOriginID. The serialized origin keyword list
    /// is left as it was, which is empty on a new instance.
    /// </summary>
    private void LoadVersion3(BinaryReader reader)
    {
      base.Load(reader, PersistentUtils.ReadInt(reader));
      this.m_persistentStatusEffectInstance.GameData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as StatusEffectGameData;
      if (m_persistentStatusEffectInstance.GameData == null)
        this.m_persistentStatusEffectInstance.GameData = StatusEffectGameData.Empty;
      this.m_persistentStatusEffectInstance.OriginID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.TargetID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.IsApplied = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.TimeActive = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTimer = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTicks = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.ApplicationTime = PersistentUtils.ReadFloat(reader);
      this.ChildEffectIDs.Clear();
      int childEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < childEffectCount; ++index)
        this.m_persistentStatusEffectInstance.ChildEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.TriggerCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.SuspendCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.BonusDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.GeneralTracker = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenParameters = (StatusEffectDataType) PersistentUtils.ReadEnum(reader, typeof (StatusEffectDataType));
      this.m_persistentStatusEffectInstance.m_overrideValue = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenDuration = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.m_overrideTotalDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.m_overrideDamageType = (DamageType) PersistentUtils.ReadEnum(reader, typeof (DamageType));
      this.m_persistentStatusEffectInstance.BundleId = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.DurationScale = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.ParentEffectID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.StackedParentID = PersistentUtils.ReadGuid(reader);
      this.StackedEffectIDs.Clear();
      int stackedEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < stackedEffectCount; ++index)
        this.m_persistentStatusEffectInstance.StackedEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.GameDataOriginID = PersistentUtils.ReadGuid(reader);
    }

    /// <summary>
    /// Ends after StackedEffectIDs. GameDataOriginID keeps its default Guid.Empty, and PostLoad
    /// looks up CachedGameDataOrigin with that value.
    /// </summary>
    private void LoadVersion2(BinaryReader reader)
    {
      base.Load(reader, PersistentUtils.ReadInt(reader));
      this.m_persistentStatusEffectInstance.GameData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as StatusEffectGameData;
      if (m_persistentStatusEffectInstance.GameData == null)
        this.m_persistentStatusEffectInstance.GameData = StatusEffectGameData.Empty;
      this.m_persistentStatusEffectInstance.OriginID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.TargetID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.IsApplied = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.TimeActive = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTimer = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTicks = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.ApplicationTime = PersistentUtils.ReadFloat(reader);
      this.ChildEffectIDs.Clear();
      int childEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < childEffectCount; ++index)
        this.m_persistentStatusEffectInstance.ChildEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.TriggerCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.SuspendCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.BonusDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.GeneralTracker = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenParameters = (StatusEffectDataType) PersistentUtils.ReadEnum(reader, typeof (StatusEffectDataType));
      this.m_persistentStatusEffectInstance.m_overrideValue = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenDuration = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.m_overrideTotalDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.m_overrideDamageType = (DamageType) PersistentUtils.ReadEnum(reader, typeof (DamageType));
      this.m_persistentStatusEffectInstance.BundleId = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.DurationScale = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.ParentEffectID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.StackedParentID = PersistentUtils.ReadGuid(reader);
      this.StackedEffectIDs.Clear();
      int stackedEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < stackedEffectCount; ++index)
        this.m_persistentStatusEffectInstance.StackedEffectIDs.Add(PersistentUtils.ReadGuid(reader));
    }

    /// <summary>
    /// Ends after ParentEffectID. No stacking fields exist in this layout, so StackedParentID and
    /// StackedEffectIDs keep their defaults and no stack is rebuilt in PostLoad.
    /// </summary>
    private void LoadVersion1(BinaryReader reader)
    {
      base.Load(reader, PersistentUtils.ReadInt(reader));
      this.m_persistentStatusEffectInstance.GameData = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as StatusEffectGameData;
      if (m_persistentStatusEffectInstance.GameData == null)
        this.m_persistentStatusEffectInstance.GameData = StatusEffectGameData.Empty;
      this.m_persistentStatusEffectInstance.OriginID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.TargetID = PersistentUtils.ReadGuid(reader);
      this.m_persistentStatusEffectInstance.IsApplied = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.TimeActive = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTimer = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.IntervalTicks = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.ApplicationTime = PersistentUtils.ReadFloat(reader);
      this.ChildEffectIDs.Clear();
      int childEffectCount = PersistentUtils.ReadInt(reader);
      for (int index = 0; index < childEffectCount; ++index)
        this.m_persistentStatusEffectInstance.ChildEffectIDs.Add(PersistentUtils.ReadGuid(reader));
      this.m_persistentStatusEffectInstance.TriggerCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.SuspendCount = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.BonusDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.GeneralTracker = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenParameters = (StatusEffectDataType) PersistentUtils.ReadEnum(reader, typeof (StatusEffectDataType));
      this.m_persistentStatusEffectInstance.m_overrideValue = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.OverriddenDuration = PersistentUtils.ReadBool(reader);
      this.m_persistentStatusEffectInstance.m_overrideTotalDuration = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.m_overrideDamageType = (DamageType) PersistentUtils.ReadEnum(reader, typeof (DamageType));
      this.m_persistentStatusEffectInstance.BundleId = PersistentUtils.ReadInt(reader);
      this.m_persistentStatusEffectInstance.DurationScale = PersistentUtils.ReadFloat(reader);
      this.m_persistentStatusEffectInstance.ParentEffectID = PersistentUtils.ReadGuid(reader);
    }

    /// <summary>
    /// Target, Origin, ParentEffect and StackedParent are runtime references that are not written
    /// directly. PreSave stores their IDs and PostLoad resolves them again.
    /// </summary>
    public IStatusEffectTarget Target { get; set; }

    public IStatusEffectOrigin Origin { get; set; }

    public StatusEffectInstance ParentEffect { get; set; }

    public StatusEffectBundle Bundle { get; set; }

    /// <summary>
    /// A null Target is passed on as a null GameObject instead of being dereferenced.
    /// </summary>
    public bool IsTargetInTacticalCombat
    {
      get
      {
        return TacticalModeManager.IsInTacticalCombat(this.Target == null ? null : this.Target.GetStatusEffectTargetGameObject());
      }
    }

    public float TotalDuration
    {
      get
      {
        return this.m_totalDuration;
      }
    }

    /// <summary>
    /// Ignores any parent effect. When TotalDuration is positive infinity, this is infinite too.
    /// </summary>
    public float LocalDurationLeft
    {
      get
      {
        return this.TotalDuration - this.TimeActive;
      }
    }

    /// <summary>
    /// Takes the smaller of this effect's game data duration and its parent's BaseDuration, which
    /// is itself capped by its own parent, so the shortest duration up the chain wins. For example,
    /// 10 here under a parent of 6 gives 6.
    /// </summary>
    public float BaseDuration
    {
      get
      {
        float baseDuration = (float) this.GameData.GetDuration();
        if (this.ParentEffect != null)
          baseDuration = Mathf.Min(baseDuration, this.ParentEffect.BaseDuration);
        return baseDuration;
      }
    }

    /// <summary>
    /// Capped by the parent chain in the same way. With 8 seconds of local time left and 3 left on
    /// the parent, it returns 3.
    /// </summary>
    public float DurationLeft
    {
      get
      {
        float durationLeft = this.LocalDurationLeft;
        if (this.ParentEffect != null)
          durationLeft = Mathf.Min(durationLeft, this.ParentEffect.DurationLeft);
        return durationLeft;
      }
    }

    /// <summary>
    /// True once local time has run out. With time still left, it is true only for Instant effects.
    /// This uses LocalDurationLeft, so the parent's remaining time plays no part.
    /// </summary>
    public bool IsExpired
    {
      get
      {
        if ((double) this.LocalDurationLeft > 0.0)
          return this.DurationType == StatusEffectDurationType.Instant;
        return true;
      }
    }

    /// <summary>
    /// Both arguments are ignored; the instance answers from its own state.
    /// </summary>
    public float GetDurationLeft(IStatusEffectOrigin origin, IStatusEffectTarget target)
    {
      return this.DurationLeft;
    }

    public float GetTotalDuration(IStatusEffectOrigin origin, IStatusEffectTarget target)
    {
      return this.TotalDuration;
    }

    /// <summary>
    /// Set only by OnClear. OnAdd checks it after resistance and cancellation to learn whether this
    /// instance has already been removed.
    /// </summary>
    public bool Destroyed { get; private set; }

    public bool Empowered { get; set; }

    public float ShapeAdjust { get; set; }

    public object CustomData { get; set; }

    public GameDataObject CachedGameDataOrigin { get; private set; }

    public IDisplayName CachedDisplayNameOrigin { get; private set; }

    public IIcon CachedIconOrigin { get; private set; }

    /// <summary>
    /// With no GenericAbility in the origin chain, the effect stacks. Otherwise the ability's
    /// StackingRuleOverride decides: Always and Never are absolute, and any other setting lets only
    /// passive abilities stack.
    /// </summary>
    public bool ShouldStack
    {
      get
      {
        GenericAbility originAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
        if (originAbility == null)
          return true;
        switch (originAbility.GenericAbilityData.StackingRuleOverride)
        {
          case EffectStackingOverride.Always:
            return true;
          case EffectStackingOverride.Never:
            return false;
          default:
            return originAbility.GenericAbilityData.IsPassive;
        }
      }
    }

    public StatusEffectAudioEventListGameData AudioEventList
    {
      get
      {
        return this.GameData.AudioEventList;
      }
    }

    public GameDataObject GetGameData()
    {
      return GameData;
    }

    /// <summary>
    /// An Infinite game data type counts as UseDurationTime in two cases: when a finite duration
    /// override is set, or when the parent effect itself uses duration time. For example, an
    /// Infinite child of a timed parent reports UseDurationTime, so Suspend works on it and
    /// RecalculateDuration takes the calculated-duration branch.
    /// </summary>
    public StatusEffectDurationType DurationType
    {
      get
      {
        StatusEffectDurationType durationType = this.GameData.DurationType;
        if (durationType == StatusEffectDurationType.Infinite && (this.OverriddenDuration && !float.IsInfinity(this.m_overrideTotalDuration) || this.ParentEffect != null && this.ParentEffect.DurationType == StatusEffectDurationType.UseDurationTime))
          return StatusEffectDurationType.UseDurationTime;
        return durationType;
      }
    }

    /// <summary>
    /// Setting a value also sets the UsesValue flag, and nothing here clears that flag. From then
    /// on, GetBaseValue and CalculateValue use m_overrideValue instead of the game data.
    /// </summary>
    public float OverrideValue
    {
      get
      {
        return this.m_overrideValue;
      }
      set
      {
        this.m_overrideValue = value;
        this.OverriddenParameters = this.OverriddenParameters | StatusEffectDataType.UsesValue;
      }
    }

    /// <summary>
    /// Setting a type also sets UsesDamageTypeValue, which is what UseOverrideDamageType reports.
    /// </summary>
    public DamageType DamageTypeOverride
    {
      get
      {
        return this.m_overrideDamageType;
      }
      set
      {
        this.m_overrideDamageType = value;
        this.OverriddenParameters = this.OverriddenParameters | StatusEffectDataType.UsesDamageTypeValue;
      }
    }

    public bool UseOverrideDamageType
    {
      get
      {
        return (this.OverriddenParameters & StatusEffectDataType.UsesDamageTypeValue) != StatusEffectDataType.None;
      }
    }

    /// <summary>
    /// Returns the override value when UsesValue is set. Otherwise it asks the game data for its
    /// base value with a multiplier of 1 and the false flag. IsNegativeMovementEffect uses this to
    /// check the sign only.
    /// </summary>
    private float GetBaseValue(StatBreakdown breakdown = null)
    {
      float baseValue = 0.0f;
      if ((this.OverriddenParameters & StatusEffectDataType.UsesValue) != StatusEffectDataType.None)
        baseValue = this.m_overrideValue;
      else
        baseValue = this.GameData.GetBaseValue(this.Origin, this.Target, false, 1f, breakdown);
      return baseValue;
    }

    /// <summary>
    /// The setter clamps negative values to 0, marks the duration as overridden, and recalculates.
    /// RecalculateDuration still adds trigger adjustments and BonusDuration to a finite override.
    /// For example, an override of 12 with BonusDuration 2 and no triggers gives a total of 14.
    /// </summary>
    public float OverrideTotalDuration
    {
      get
      {
        return this.m_overrideTotalDuration;
      }
      set
      {
        this.m_overrideTotalDuration = Mathf.Max(0.0f, value);
        this.OverriddenDuration = true;
        this.RecalculateDuration();
      }
    }

    public bool IsDurationOverridden
    {
      get
      {
        return this.OverriddenDuration;
      }
    }

    public StatusEffectType StatusEffectType
    {
      get
      {
        return this.GameData.StatusEffectType;
      }
    }

    /// <summary>
    /// Runs CalculateValue on every read unless the cached value is in use, and each run also
    /// refreshes that cache.
    /// </summary>
    public float Value
    {
      get
      {
        return (float) this.CalculateValue(null);
      }
    }

    public float ExtraValue
    {
      get
      {
        return this.CalculateExtraValue(null);
      }
    }

    public ReadOnlyCollection<StatusEffectInstance> ChildEffects
    {
      get
      {
        if (this.m_childEffectsReadOnly == null)
          this.m_childEffectsReadOnly = new ReadOnlyCollection<StatusEffectInstance>(m_childEffects);
        return this.m_childEffectsReadOnly;
      }
    }

    public ReadOnlyCollection<StatusEffectInstance> StackedEffects
    {
      get
      {
        if (this.m_stackedEffectsReadOnly == null)
          this.m_stackedEffectsReadOnly = new ReadOnlyCollection<StatusEffectInstance>(m_stackedEffects);
        return this.m_stackedEffectsReadOnly;
      }
    }

    /// <summary>
    /// Counts this instance plus its merged copies, so two stacked copies give 3.
    /// </summary>
    public int StackCount
    {
      get
      {
        return this.m_stackedEffects.Count + 1;
      }
    }

    /// <summary>
    /// Non-null when this instance has been merged into another. Remove, RemoveWithAllStacks,
    /// ApplyTick and ApplyFinalTick all change their behaviour based on it.
    /// </summary>
    public StatusEffectInstance StackedParent { get; set; }

    public bool IsSuspended
    {
      get
      {
        return this.SuspendCount > 0;
      }
    }

    public bool UseLastCalculatedValue { get; set; }

    /// <summary>
    /// On the turn-based path, one tick lasts one round of effect time. Otherwise it lasts the game
    /// data's interval.
    /// </summary>
    public float EffectiveIntervalRate
    {
      get
      {
        if (this.TickOnTurns)
          return TacticalModeManager.EffectTimePerRound;
        return this.GameData.IntervalRate.Interval;
      }
    }

    /// <summary>
    /// Ticks follow turns while the target is in tactical combat, unless the game data forces
    /// real-time ticking.
    /// </summary>
    public bool TickOnTurns
    {
      get
      {
        if (!this.GameData.AlwaysTickInRealTime)
          return this.IsTargetInTacticalCombat;
        return false;
      }
    }

    public AfflictionComponent AfflictionComponent
    {
      get
      {
        return this.GameData.GetComponent<AfflictionComponent>();
      }
    }

    public AfflictionTypeGameData AfflictionType
    {
      get
      {
        return this.GameData.GetAfflictionType();
      }
    }

    /// <summary>
    /// True for any effect with an AfflictionComponent. IsTypedAffliction additionally requires a
    /// non-empty affliction type.
    /// </summary>
    public bool IsAffliction
    {
      get
      {
        return this.AfflictionComponent != null;
      }
    }

    public bool IsTypedAffliction
    {
      get
      {
        return !DataObject.IsNullOrEmpty(AfflictionType);
      }
    }

    /// <summary>
    /// Treats strength as an index into the affliction type's Afflictions list. It returns -1 when
    /// no typed affliction component exists, and returns the request unchanged when it matches the
    /// current strength. Otherwise the request is clamped to 0 through Count-1. If the clamped
    /// value differs from the current one, this instance is removed and the entry at that index is
    /// added in its place, carrying over the total duration. For example, with three entries,
    /// current 1 and a request of 5, the clamped value is 2, so entry 2 replaces this instance.
    /// </summary>
    public int SetAfflictionStrength(int strength)
    {
      if (this.AfflictionComponent == null || DataObject.IsNullOrEmpty(AfflictionComponent.AfflictionType))
        return -1;
      if (strength == this.GetAfflictionStrength())
        return strength;
      int clampedStrength = Mathf.Clamp(strength, 0, this.AfflictionComponent.AfflictionType.Afflictions.Count - 1);
      if (clampedStrength != this.GetAfflictionStrength())
      {
        // The duration is recalculated before it is read, so the replacement effect receives the
        // current total and not a stale one.
        this.RecalculateDuration();
        float totalDuration = this.TotalDuration;
        this.Remove();
        this.Target.StatusEffectManager.AddNewEffect(this.AfflictionComponent.AfflictionType.Afflictions[clampedStrength], this.Origin, totalDuration, this.Empowered, this.ShapeAdjust, true);
        return clampedStrength;
      }
      // Reached when clamping lands back on the current index. For example, at strength 0 a
      // request of -1 clamps to 0, so the effect is removed and 0 is returned.
      if (strength < 0)
        this.Remove();
      return clampedStrength;
    }

    /// <summary>
    /// Moves strength by delta. For example, strength 2 with delta -1 calls
    /// SetAfflictionStrength(1).
    /// </summary>
    public int AdjustAfflictionStrength(int delta)
    {
      return this.SetAfflictionStrength(this.GetAfflictionStrength() + delta);
    }

    /// <summary>
    /// Finds the index of the list entry whose DisplayName equals this component's DisplayName. It
    /// returns -1 without a typed affliction and the fixed value 99 when no entry matches.
    /// </summary>
    public int GetAfflictionStrength()
    {
      if (this.AfflictionComponent == null || DataObject.IsNullOrEmpty(AfflictionComponent.AfflictionType))
        return -1;
      for (int index = 0; index < this.AfflictionComponent.AfflictionType.Afflictions.Count; ++index)
      {
        if (this.AfflictionComponent.AfflictionType.Afflictions[index].DisplayName == this.AfflictionComponent.DisplayName)
          return index;
      }
      return 99;
    }

    /// <summary>
    /// Only UseDurationTime effects can be suspended. Calls nest, so two Suspend calls need two
    /// Unsuspend calls before the effect resumes.
    /// </summary>
    public void Suspend()
    {
      if (this.DurationType != StatusEffectDurationType.UseDurationTime)
        return;
      ++this.SuspendCount;
      this.UpdateSuspendState();
    }

    public void Unsuspend()
    {
      if (this.DurationType != StatusEffectDurationType.UseDurationTime)
        return;
      --this.SuspendCount;
      this.UpdateSuspendState();
    }

    /// <summary>
    /// Acts only on a change. On resuming, it re-applies with ratio 0 and asks the target's manager
    /// to re-add this effect. On suspending, it clears the applied effect.
    /// </summary>
    private void UpdateSuspendState()
    {
      if (this.m_isEffectSuspended && !this.IsSuspended)
      {
        this.m_isEffectSuspended = false;
        // With ratio 0, the apply event, visuals and audio still happen, but FireApply receives a
        // value of 0 and keyword chatter is skipped.
        this.ApplyEffect(0.0f);
        this.Target.StatusEffectManager.ReAddStatusEffect(this);
      }
      else
      {
        if (this.m_isEffectSuspended || !this.IsSuspended)
          return;
        this.m_isEffectSuspended = true;
        this.ClearEffect();
      }
    }

    public void PropagateStateToChildren()
    {
    }

    /// <summary>
    /// Turns runtime references into the IDs that Save writes, so it has to run before Save. Child
    /// and stacked lists become ID lists, and origin keywords are copied out. Any missing origin,
    /// target, parent, stacked parent or game data origin is stored as Guid.Empty.
    /// </summary>
    public override void PreSave()
    {
      this.ChildEffectIDs.Clear();
      for (int index = 0; index < this.m_childEffects.Count; ++index)
        this.ChildEffectIDs.Add(this.m_childEffects[index].GetUniqueID());
      this.StackedEffectIDs.Clear();
      for (int index = 0; index < this.m_stackedEffects.Count; ++index)
        this.StackedEffectIDs.Add(this.m_stackedEffects[index].GetUniqueID());
      this.m_serializedOriginCachedKeywords.Clear();
      if (this.m_cachedOriginKeywords != null)
      {
        foreach (KeywordGameData keyword in this.m_cachedOriginKeywords)
          this.m_serializedOriginCachedKeywords.Add(keyword);
      }
      this.OriginID = !UnityObjectUtilities.IsNotNullGeneric(this.Origin) ? Guid.Empty : this.Origin.GetUniqueID();
      this.TargetID = !UnityObjectUtilities.IsNotNullGeneric(this.Target) ? Guid.Empty : this.Target.GetUniqueID();
      this.ParentEffectID = this.ParentEffect == null ? Guid.Empty : this.ParentEffect.GetUniqueID();
      this.StackedParentID = this.StackedParent == null ? Guid.Empty : this.StackedParent.GetUniqueID();
      this.GameDataOriginID = !(CachedGameDataOrigin != null) ? Guid.Empty : this.CachedGameDataOrigin.ID;
      base.PreSave();
    }

    /// <summary>
    /// Rebuilds child and stacked lists from saved IDs, skipping any that do not resolve or whose
    /// game data is empty, and then resolves the other references. An effect without game data or
    /// without a target is removed. So is one whose origin is gone when its game data origin was a
    /// party ability or an aura. Survivors resubscribe, recache keywords, recalculate duration and,
    /// for some types, fire their apply again.
    /// </summary>
    public override void PostLoad()
    {
      this.m_childEffects.Clear();
      for (int index = 0; index < this.ChildEffectIDs.Count; ++index)
      {
        StatusEffectInstance childEffect = OnyxObject.FindObjectByID(this.ChildEffectIDs[index]) as StatusEffectInstance;
        if (childEffect != null && !DataObject.IsNullOrEmpty(childEffect.GameData))
          this.m_childEffects.Add(childEffect);
      }
      this.m_stackedEffects.Clear();
      for (int index = 0; index < this.StackedEffectIDs.Count; ++index)
      {
        StatusEffectInstance stackedEffect = OnyxObject.FindObjectByID(this.StackedEffectIDs[index]) as StatusEffectInstance;
        if (stackedEffect != null && !DataObject.IsNullOrEmpty(stackedEffect.GameData))
          this.m_stackedEffects.Add(stackedEffect);
      }
      this.Origin = StatusEffectManager.GetEffectOriginByGuid(this.OriginID);
      this.Target = StatusEffectManager.GetEffectTargetByGuid(this.TargetID);
      this.ParentEffect = OnyxObject.FindObjectByID(this.ParentEffectID) as StatusEffectInstance;
      this.StackedParent = OnyxObject.FindObjectByID(this.StackedParentID) as StatusEffectInstance;
      // Has to be set before CacheOrigins, which falls back to this object when the origin chain
      // gives no icon or name.
      this.CachedGameDataOrigin = ResourceManager.GetGameDataObject(this.GameDataOriginID);
      this.CacheOrigins();
      if (DataObject.IsNullOrEmpty(GameData))
      {
        Debug.LogWarning("StatusEffect '" + this.ToString() + "' was missing Game Data after load (Origin is '" + Origin + "'). Killing it.", null);
        this.Remove();
      }
      else if (this.Target == null)
      {
        Debug.LogError("StatusEffect '" + this.ToString() + "' was missing Target after load (Origin is '" + Origin + "'). Killing it.", null);
        this.Remove();
      }
      else if (DataObject.IsNullOrEmpty(GameData))
      {
        this.Target.StatusEffectManager.RemoveInstanceFromLists(this);
      }
      else
      {
        // Party-ability and aura effects are dropped instead of being kept without a live source.
        // Other effects whose origin is missing continue below.
        if (this.Origin == null)
        {
          if (this.CachedGameDataOrigin is SpecialGenericAbilityGameData)
          {
            if (((SpecialGenericAbilityGameData) this.CachedGameDataOrigin).SpecialGenericAbilityType == SpecialGenericAbilityType.PartyAbility)
            {
              this.Remove();
              return;
            }
          }
          else if (this.CachedGameDataOrigin is AuraAbilityGameData || this.CachedGameDataOrigin is AttackAuraGameData)
          {
            this.Remove();
            return;
          }
        }
        this.SubscribeToEvents();
        // Runs after Origin is resolved. With a null Origin, the keyword cache is seeded from the
        // serialized origin keywords instead.
        this.CacheKeywords();
        this.RecalculateDuration();
        // Only types that StatusEffectApplyClear marks for re-apply on load are fired again, using
        // the freshly calculated value.
        if (StatusEffectApplyClear.ShouldReApplyOnLoad(this.GameData.StatusEffectType))
          StatusEffectApplyClear.FireApply(this, (float) this.CalculateValue(null));
        base.PostLoad();
      }
    }

    /// <summary>
    /// Walks the origin chain through GetOrigin until an icon source and a name source are both
    /// found. Because origin is assigned to IIcon and IDisplayName without a cast,
    /// IStatusEffectOrigin must derive from both. So the first origin always becomes the name
    /// source, and the walk goes on only to find an origin whose sprite is valid. If either is
    /// still missing at the end, it falls back to CachedGameDataOrigin.
    /// </summary>
    private void CacheOrigins()
    {
      IStatusEffectOrigin origin = this.Origin;
      this.CachedIconOrigin = null;
      this.CachedDisplayNameOrigin = null;
      for (; origin != null && (this.CachedIconOrigin == null || this.CachedDisplayNameOrigin == null); origin = origin.GetOrigin())
      {
        if (this.CachedIconOrigin == null)
        {
          IIcon iconSource = origin;
          if (iconSource != null && iconSource.GetSpriteIcon().IsValid)
            this.CachedIconOrigin = iconSource;
        }
        if (this.CachedDisplayNameOrigin == null)
        {
          IDisplayName nameSource = origin;
          if (nameSource != null)
            this.CachedDisplayNameOrigin = nameSource;
        }
      }
      if (this.CachedIconOrigin == null)
        this.CachedIconOrigin = this.CachedGameDataOrigin as IIcon;
      if (this.CachedDisplayNameOrigin != null)
        return;
      this.CachedDisplayNameOrigin = this.CachedGameDataOrigin as IDisplayName;
    }

    public StatusEffectAddResult OnAdd(IStatusEffectTarget target, IStatusEffectOrigin origin)
    {
      return this.OnAdd(target, origin, false);
    }

    /// <summary>
    /// Binds target and origin, caches the display sources, and records as CachedGameDataOrigin the
    /// first origin whose non-empty game data has a valid icon. It then resets DurationScale to 1
    /// and runs, in order, affliction resistance, cancellation against existing effects, and
    /// clearing of weaker afflictions. The result is Success unless a step reports
    /// ResistedCompletely or CancelledOut.
    /// </summary>
    public virtual StatusEffectAddResult OnAdd(IStatusEffectTarget target, IStatusEffectOrigin origin, bool skipResistance)
    {
      this.Target = target;
      this.Origin = origin;
      // Runs before the loop below sets CachedGameDataOrigin, so its fallback sees whatever
      // CachedGameDataOrigin held before this call.
      this.CacheOrigins();
      while (origin != null)
      {
        IGameDataInstance dataInstance = origin as IGameDataInstance;
        if (dataInstance != null)
        {
          GameDataObject gameData = dataInstance.GetGameData();
          if (!DataObject.IsNullOrEmpty(gameData))
          {
            IIcon gameDataIcon = gameData as IIcon;
            if (gameDataIcon != null && gameDataIcon.GetSpriteIcon().IsValid)
            {
              this.CachedGameDataOrigin = gameData;
              break;
            }
          }
        }
        origin = origin.GetOrigin();
      }
      this.DurationScale = 1f;
      StatusEffectAddResult statusEffectAddResult = new StatusEffectAddResult(StatusEffectAddResultType.Success, this);
      // Each matching AfflictionResistance effect on the target lowers strength by its value
      // rounded to an integer. For example, strength 2 against a resistance of 1.4 lowers it by 1,
      // which replaces this instance with entry 1 of the affliction list. The loop stops at the
      // first resistance after which Destroyed is set and reports ResistedCompletely.
      if (this.AfflictionComponent != null && !skipResistance)
      {
        StatusEffectInstance.s_statusEffectInstances.Clear();
        target.StatusEffectManager.FindStatusEffects(StatusEffectType.AfflictionResistance, StatusEffectUtility.GetStatusEffectAfflictionTypePredicate(this.AfflictionComponent.AfflictionType), StatusEffectInstance.s_statusEffectInstances);
        int count = StatusEffectInstance.s_statusEffectInstances.Count;
        for (int index = 0; index < count; ++index)
        {
          StatusEffectInstance statusEffectInstance = StatusEffectInstance.s_statusEffectInstances[index];
          // Strength is read before the adjustment so a console message is written only when it
          // actually changes. The message format depends on whether strength rose or fell.
          int afflictionStrength = this.GetAfflictionStrength();
          int newStrength = this.AdjustAfflictionStrength(-Mathf.RoundToInt((float) statusEffectInstance.CalculateValue(null)));
          if (newStrength != afflictionStrength)
          {
            string resistedText = CharacterStatsUtility.NameColored(this.Target.GetStatusEffectTargetGameObject()) + GuiStringTable.Format(1731, new object[1]{ IDisplayNameUtilities.GetName(statusEffectInstance) });
            string format = newStrength > afflictionStrength ? GuiStringTable.GetText(4999) : GuiStringTable.GetText(3195);
            Console.AddMessage(Console.Format(format, new object[3]{ IDisplayNameUtilities.GetName(this.AfflictionComponent), string.Empty, resistedText }));
          }
          if (this.Destroyed)
          {
            statusEffectAddResult = new StatusEffectAddResult(StatusEffectAddResultType.ResistedCompletely, this);
            break;
          }
        }
        StatusEffectInstance.s_statusEffectInstances.Clear();
      }
      if (!this.Destroyed)
      {
        // A non-null result means an existing effect cancels this one. This instance is removed,
        // and the returned string is passed into the result.
        string other = target.StatusEffectManager.TryCancelExisting(this);
        if (other != null)
        {
          this.Remove();
          statusEffectAddResult = new StatusEffectAddResult(StatusEffectAddResultType.CancelledOut, this, other);
        }
      }
      if (!this.Destroyed)
        target.StatusEffectManager.ClearWeakerAfflictions(this);
      // Subscription and keyword caching run whether or not the effect survived the steps above.
      this.SubscribeToEvents();
      this.CacheKeywords();
      return statusEffectAddResult;
    }

    /// <summary>
    /// Only effects that refer to OnAllyKO subscribe to team deaths, whether as their event value
    /// or as a trigger-on or trigger-off event. OnClear uses the same three-way test to
    /// unsubscribe.
    /// </summary>
    private void SubscribeToEvents()
    {
      if (this.GameData.EventValue != StatusEffectEventType.OnAllyKO && this.GameData.TriggerAdjustment.TriggerOnEvent != StatusEffectEventType.OnAllyKO && this.GameData.TriggerAdjustment.TriggerOffEvent != StatusEffectEventType.OnAllyKO)
        return;
      SingletonBehavior<TeamManager>.Instance.OnTeamDeath.Subscribe(new Action<GameObject, TeamGameData>(this.NotifyOnTeamDeath));
    }

    public void OnMerge()
    {
      this.RestartVisualEffects(false);
    }

    /// <summary>
    /// Stamps the application time and picks the time type. It recalculates duration, then either
    /// applies at once or, for turn-based ticking, runs a zero-length tick. After visuals, audio
    /// and the trigger conditions that are already true, it adds child effects. Child mode sends
    /// them to the target's manager. Transfer mode sends them to the manager on the origin's owner,
    /// or on the trap's owner when the origin's owner is a trap that has one. Any other mode ends
    /// here.
    /// </summary>
    public virtual void OnStart()
    {
      if (SingletonBehavior<WorldTime>.Instance != null)
        this.ApplicationTime = SingletonBehavior<WorldTime>.Instance.RealWorldPlayTime;
      // Durations at or above the tactical immediate-time threshold advance in game time; shorter
      // ones advance in effect time.
      this.m_timeType = this.GameData.Duration >= (double) TacticalModeManager.ImmediateTimeThreshold ? TimeType.GameTime : TimeType.EffectTime;
      this.RecalculateDuration();
      if (this.GameData.ApplicationType == StatusEffectApplyType.ApplyOnStart)
        this.ApplyEffect(1f);
      else if (this.TickOnTurns)
        this.UpdateTick(0.0f);
      this.FireVisualEffect(StatusEffectVisualEffectEvent.OnStart, false);
      StatusEffectAudioManager.Instance.PlayActivate(this);
      this.CheckEnableHealthThreshold();
      this.CheckEnableWhileTriggers();
      StatusEffectManager childEffectTarget = null;
      if (this.GameData.UseStatusEffectValueAs == StatusEffectChildUsageType.Child)
      {
        childEffectTarget = this.Target.StatusEffectManager;
      }
      else
      {
        if (this.GameData.UseStatusEffectValueAs != StatusEffectChildUsageType.Transfer)
          return;
        GameObject originOwner = this.Origin.GetStatusEffectOriginGameObjectOwner();
        Trap trap = ComponentUtils.GetComponent<Trap>(originOwner);
        if (trap != null && trap.Owner != null)
          originOwner = trap.Owner;
        childEffectTarget = ComponentUtils.GetComponent<StatusEffectManager>(originOwner);
      }
      if (childEffectTarget == null)
        return;
      this.ApplyChildEffectsTo(childEffectTarget);
    }

    /// <summary>
    /// Adds each non-empty entry of StatusEffectsValue as a child of this effect on the given
    /// manager, with this effect as origin. Only additions that return an instance are kept in
    /// m_childEffects.
    /// </summary>
    private void ApplyChildEffectsTo(StatusEffectManager childEffectTarget)
    {
      for (int index = 0; index < this.GameData.StatusEffectsValue.Count; ++index)
      {
        if (!DataObject.IsNullOrEmpty(this.GameData.StatusEffectsValue[index]))
        {
          StatusEffectInstance statusEffect = childEffectTarget.AddNewChildEffect(this.GameData.StatusEffectsValue[index], this, this.Empowered, this.ShapeAdjust, false).StatusEffect;
          if (statusEffect != null)
            this.m_childEffects.Add(statusEffect);
        }
      }
    }

    /// <summary>
    /// Removes every child and then empties the list. OnClear and OffTrigger rely on this to take
    /// child effects down with their parent.
    /// </summary>
    private void ClearChildEffects()
    {
      if (this.m_childEffects == null)
        return;
      for (int index = 0; index < this.m_childEffects.Count; ++index)
        this.m_childEffects[index].Remove();
      this.m_childEffects.Clear();
    }

    /// <summary>
    /// Ticks only when an interval is configured, the effect is not suspended, and ticks follow
    /// turns. Stacked copies then get the same call.
    /// </summary>
    public void OnTurnStart()
    {
      if ((double) this.GameData.IntervalRate.Interval > 0.0 && !this.IsSuspended && this.TickOnTurns)
        this.ApplyTick();
      // Iterating from the end keeps the remaining indices valid if a callee removes its own entry
      // from this list.
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].OnTurnStart();
    }

    /// <summary>
    /// Stacked copies are handled before this instance checks its own expiration.
    /// </summary>
    public void OnTurnEnd()
    {
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].OnTurnEnd();
      this.CheckExpiration();
    }

    /// <summary>
    /// Ignores updates of another time type and updates while suspended. GenericAbility.AddDuration
    /// advances TimeActive against TotalDuration. When ticking on turns, IntervalTimer becomes
    /// whatever was added beyond one interval; for example, 7 seconds added with an interval of 6
    /// leaves 1. GameTime effects in tactical combat skip expiration here; OnTurnEnd is the other
    /// caller of CheckExpiration.
    /// </summary>
    private void OnTimeElapsed(TimeType timeType, float deltaTime)
    {
      if (this.m_timeType != timeType || this.IsSuspended)
        return;
      float timeActive = this.TimeActive;
      this.TimeActive = GenericAbility.AddDuration(this.TimeActive, this.TotalDuration, deltaTime);
      if (this.TickOnTurns)
      {
        float elapsed = this.TimeActive - timeActive;
        this.IntervalTimer = Mathf.Max(0.0f, elapsed - this.EffectiveIntervalRate);
      }
      if (this.IsTargetInTacticalCombat && this.m_timeType == TimeType.GameTime)
        return;
      this.CheckExpiration();
    }

    /// <summary>
    /// Advances time first and then, for effect time outside turn-based ticking, accumulates
    /// interval ticks. Stacked copies receive the same update.
    /// </summary>
    public void OnUpdate(TimeType timeType, float deltaTime)
    {
      this.OnTimeElapsed(timeType, deltaTime);
      if (timeType == TimeType.EffectTime && !this.TickOnTurns)
        this.UpdateTick(deltaTime);
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].OnUpdate(timeType, deltaTime);
    }

    /// <summary>
    /// First drops stacked copies whose local time has run out from this list. With time left, only
    /// an Instant effect is removed. With no time left, the final partial tick is applied and the
    /// expiry removal path runs.
    /// </summary>
    public void CheckExpiration()
    {
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
      {
        StatusEffectInstance stackedEffect = this.m_stackedEffects[index];
        if ((double) stackedEffect.LocalDurationLeft <= 0.0)
          this.m_stackedEffects.Remove(stackedEffect);
      }
      if ((double) this.LocalDurationLeft > 0.0)
      {
        if (this.DurationType != StatusEffectDurationType.Instant)
          return;
        this.Remove();
      }
      else
      {
        this.ApplyFinalTick();
        this.RemoveBecauseDurationExpired();
      }
    }

    /// <summary>
    /// Does nothing without an interval or while suspended. The delta is scaled by the target's DOT
    /// tick multiplier for DOTs and by its negative-movement multiplier for slowing effects.
    /// OnlyWhileMoving intervals also need a moving Mover. The first tick fires immediately without
    /// adding the delta. After that, time accumulates and one tick fires per full interval, keeping
    /// the remainder. For example, interval 2, timer 0.5 and delta 4 make 4.5, which gives two
    /// ticks and leaves 0.5.
    /// </summary>
    private void UpdateTick(float deltaTime)
    {
      float interval = this.GameData.IntervalRate.Interval;
      if ((double) interval <= 0.0 || this.IsSuspended)
        return;
      float scaledDeltaTime = deltaTime;
      if (this.GameData.IsDOT)
        scaledDeltaTime *= this.Target.StatusEffectManager.CalculateValueForStat(StatusEffectType.DOTTickMult, null);
      if (this.IsNegativeMovementEffect)
        scaledDeltaTime *= this.Target.StatusEffectManager.CalculateValueForStat(StatusEffectType.NegMoveTickMult, null);
      bool canTick = true;
      if (this.GameData.IntervalRate.OnlyWhileMoving)
      {
        Mover mover = ComponentUtils.GetComponent<Mover>(this.Target.GetStatusEffectTargetGameObject());
        canTick = UnityObjectUtilities.IsNotNullGeneric(mover) && mover.IsMoving;
      }
      if (!canTick)
        return;
      if (this.IntervalTicks == 0)
      {
        this.ApplyTick();
      }
      else
      {
        this.IntervalTimer += scaledDeltaTime;
        while ((double) this.IntervalTimer >= (double) interval)
        {
          this.ApplyTick();
          this.IntervalTimer -= interval;
        }
      }
    }

    /// <summary>
    /// Clears the applied effect and the child effects, ends looping visuals, plays the stop visual
    /// and audio, and marks the instance destroyed. It unsubscribes from team deaths under the same
    /// condition that SubscribeToEvents used to subscribe.
    /// </summary>
    public virtual bool OnClear(StatusEffectManager manager)
    {
      this.ClearEffect();
      this.ClearChildEffects();
      this.ClearVisualEffects();
      this.FireVisualEffect(StatusEffectVisualEffectEvent.OnStop, false);
      StatusEffectAudioManager.Instance.PlayDeactivate(this);
      this.Destroyed = true;
      if (this.GameData.EventValue == StatusEffectEventType.OnAllyKO || this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.OnAllyKO || this.GameData.TriggerAdjustment.TriggerOffEvent == StatusEffectEventType.OnAllyKO)
      {
        TeamManager teamManager = SingletonBehavior<TeamManager>.Instance;
        if (teamManager != null)
          teamManager.OnTeamDeath -= new Action<GameObject, TeamGameData>(this.NotifyOnTeamDeath);
      }
      return true;
    }

    /// <summary>
    /// Hands the instance back to StatusEffectManager.Free and then unsubscribes from team deaths
    /// if the TeamManager still exists.
    /// </summary>
    public virtual void OnDestroy()
    {
      StatusEffectManager.Free(this);
      if (SingletonBehavior<TeamManager>.Instance == null)
        return;
      OnyxEventUtility.UnsubscribeSafe<Action<GameObject, TeamGameData>>(SingletonBehavior<TeamManager>.Instance.OnTeamDeath, new Action<GameObject, TeamGameData>(this.NotifyOnTeamDeath));
    }

    public bool HasKeyword(KeywordGameData keyword)
    {
      if (this.m_allCachedKeywords != null)
        return this.m_allCachedKeywords.Contains(keyword);
      return false;
    }

    public IEnumerable<KeywordGameData> GetKeywords()
    {
      if (this.m_allCachedKeywords != null)
        return m_allCachedKeywords;
      return StatusEffectInstance.emptyKeywordEnum;
    }

    /// <summary>
    /// Creates the set on first use.
    /// </summary>
    private void CacheGameDataKeyword(KeywordGameData keyword)
    {
      if (this.m_allCachedKeywords == null)
        this.m_allCachedKeywords = new HashSet<KeywordGameData>();
      this.m_allCachedKeywords.Add(keyword);
    }

    /// <summary>
    /// Origin keywords go into both sets: the full set for lookups, and the origin set for PreSave.
    /// </summary>
    private void CacheOriginKeyword(KeywordGameData keyword)
    {
      if (this.m_allCachedKeywords == null)
        this.m_allCachedKeywords = new HashSet<KeywordGameData>();
      if (this.m_cachedOriginKeywords == null)
        this.m_cachedOriginKeywords = new HashSet<KeywordGameData>();
      this.m_cachedOriginKeywords.Add(keyword);
      this.m_allCachedKeywords.Add(keyword);
    }

    /// <summary>
    /// Rebuilds the full set from game data keywords and then adds origin keywords. These come from
    /// the live origin, or from the serialized list when Origin is null. That list is emptied
    /// afterwards, so it is used only once per load.
    /// </summary>
    private void CacheKeywords()
    {
      if (this.m_allCachedKeywords != null)
        this.m_allCachedKeywords.Clear();
      if (this.GameData.Keywords != null)
      {
        for (int index = 0; index < this.GameData.Keywords.Count; ++index)
          this.CacheGameDataKeyword(this.GameData.Keywords[index]);
      }
      if (this.m_cachedOriginKeywords != null)
        this.m_cachedOriginKeywords.Clear();
      if (this.Origin != null)
      {
        foreach (KeywordGameData additionalStatusEffectKeyword in this.Origin.GetAdditionalStatusEffectKeywords())
          this.CacheOriginKeyword(additionalStatusEffectKeyword);
      }
      else
      {
        foreach (KeywordGameData effectKeyword in this.m_serializedOriginCachedKeywords)
          this.CacheOriginKeyword(effectKeyword);
        this.m_serializedOriginCachedKeywords.Clear();
      }
    }

    /// <summary>
    /// Wraps the keyword debug names, each followed by a space, in a yellow color tag inside square
    /// brackets.
    /// </summary>
    public string GetKeywordsDebugDisplay()
    {
      string debugDisplay = "[";
      debugDisplay += TextTagging.CreateColorTag("FFFF00");
      foreach (KeywordGameData keyword in this.GetKeywords())
        debugDisplay = debugDisplay + keyword.DebugName + " ";
      debugDisplay += "</color>";
      debugDisplay += "]";
      return debugDisplay;
    }

    /// <summary>
    /// Asks the origin directly instead of the cache, and answers false without an origin.
    /// </summary>
    public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword)
    {
      if (this.Origin != null)
        return this.Origin.HasAdditionalStatusEffectKeyword(keyword);
      return false;
    }

    public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords()
    {
      if (this.Origin != null)
        return this.Origin.GetAdditionalStatusEffectKeywords();
      return KeywordGameData.EmptyList;
    }

    /// <summary>
    /// Fires while under MaxTriggerCount or when the maximum is ignored, and only if the random
    /// chance succeeds. The trigger value is captured before the count rises so that only the
    /// difference is applied. TriggeredChild children are added on the first trigger, or on every
    /// trigger when no off-event exists. Once the maximum is reached with RemoveEffectAtMax set and
    /// the maximum not ignored, the effect is removed.
    /// </summary>
    public void OnTrigger()
    {
      if (this.TriggerCount < this.GameData.TriggerAdjustment.MaxTriggerCount || this.GameData.TriggerAdjustment.IgnoreMaxTriggerCount)
      {
        // A failed chance returns here, skipping the removal check at the end as well.
        if (!OEIRandom.Chance(this.GameData.TriggerAdjustment.ChanceToTrigger))
          return;
        float oldTriggerValue = this.CalculateTriggerValue();
        if (this.GameData.UseStatusEffectValueAs == StatusEffectChildUsageType.TriggeredChild && (this.TriggerCount == 0 || this.GameData.TriggerAdjustment.TriggerOffEvent == StatusEffectEventType.None))
          this.ApplyChildEffectsTo(this.Target.StatusEffectManager);
        ++this.TriggerCount;
        this.FireVisualEffect(StatusEffectVisualEffectEvent.OnTriggerOn, false);
        StatusEffectAudioManager.Instance.PlayTriggerOn(this);
        this.ApplyTriggerDifference(oldTriggerValue);
        this.RecalculateDuration();
      }
      if (this.TriggerCount < this.GameData.TriggerAdjustment.MaxTriggerCount || !this.GameData.TriggerAdjustment.RemoveEffectAtMax || this.GameData.TriggerAdjustment.IgnoreMaxTriggerCount)
        return;
      this.Remove();
    }

    /// <summary>
    /// Does nothing at zero triggers. It applies the negative difference and recalculates duration,
    /// mirroring OnTrigger in reverse.
    /// </summary>
    public void OffTrigger()
    {
      if (this.TriggerCount <= 0)
        return;
      float oldTriggerValue = this.CalculateTriggerValue();
      // TriggeredChild children are cleared only when the last trigger is taken away, that is,
      // when the count goes from 1 to 0.
      if (this.GameData.UseStatusEffectValueAs == StatusEffectChildUsageType.TriggeredChild && this.TriggerCount == 1)
        this.ClearChildEffects();
      --this.TriggerCount;
      this.FireVisualEffect(StatusEffectVisualEffectEvent.OnTriggerOff, false);
      StatusEffectAudioManager.Instance.PlayTriggerOff(this);
      this.ApplyTriggerDifference(oldTriggerValue);
      this.RecalculateDuration();
    }

    /// <summary>
    /// Picks a base: the override when set, the game data calculation for UseDurationTime, the
    /// parent's total for an Infinite child of a non-Infinite parent, and positive infinity
    /// otherwise. A finite base then gains TriggerCount times the trigger duration adjustment, plus
    /// BonusDuration. For example, base 10, adjustment 2, three triggers and bonus 1 give 17. Child
    /// and stacked effects are recalculated afterwards.
    /// </summary>
    private void RecalculateDuration()
    {
      if (this.OverriddenDuration)
        this.m_totalDuration = this.OverrideTotalDuration;
      else if (this.DurationType == StatusEffectDurationType.UseDurationTime)
        this.m_totalDuration = (float) this.GameData.CalculateDuration(this.Origin, this.Target, this.DurationScale, this.Empowered, this.ShapeAdjust, null);
      else if (this.DurationType == StatusEffectDurationType.Infinite)
      {
        if (this.ParentEffect != null && this.ParentEffect.DurationType != StatusEffectDurationType.Infinite)
          this.m_totalDuration = this.ParentEffect.TotalDuration;
        else
          this.m_totalDuration = float.PositiveInfinity;
      }
      else
        this.m_totalDuration = float.PositiveInfinity;
      if (!float.IsInfinity(this.m_totalDuration))
      {
        float durationAdjustment = this.GameData.TriggerAdjustment.DurationAdjustment;
        if (this.IsTargetInTacticalCombat)
          durationAdjustment = TacticalModeManager.SecondsToRounds(durationAdjustment) * TacticalModeManager.EffectTimePerRound;
        this.m_totalDuration += TriggerCount * durationAdjustment;
        this.m_totalDuration += this.BonusDuration;
      }
      for (int index = 0; index < this.ChildEffects.Count; ++index)
        this.ChildEffects[index].RecalculateDuration();
      for (int index = 0; index < this.StackedEffects.Count; ++index)
        this.StackedEffects[index].RecalculateDuration();
    }

    /// <summary>
    /// A multiplier of 1 does nothing. Otherwise the current total times the multiplier becomes an
    /// override; for example, total 10 times 1.5 sets OverrideTotalDuration to 15. Stacked copies
    /// are scaled too, and expiration is checked because a shorter duration may already have run
    /// out.
    /// </summary>
    public void MultiplyTotalDuration(float mult)
    {
      if ((double) mult == 1.0)
        return;
      this.OverrideTotalDuration = this.TotalDuration * mult;
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].MultiplyTotalDuration(mult);
      this.CheckExpiration();
    }

    /// <summary>
    /// Zero does nothing. The new total becomes an override, which the setter keeps at zero or
    /// more, so a large negative value ends the effect at the next expiration check run here.
    /// </summary>
    public void AddBonusDuration(float seconds)
    {
      if ((double) seconds == 0.0)
        return;
      this.OverrideTotalDuration = this.TotalDuration + seconds;
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].AddBonusDuration(seconds);
      this.CheckExpiration();
    }

    /// <summary>
    /// Marks the effect applied and locks the tactical turn for timed effect-time durations above
    /// zero; ClearEffect unlocks it. It then raises OnApply, swaps materials, tells the origin
    /// ability, and fires the apply with the value scaled by ratio. Keyword chatter is started only
    /// when ratio is positive.
    /// </summary>
    private void ApplyEffect(float ratio = 1f)
    {
      // Set first because NotifyEvent ignores effects that are not applied, so OnApply would
      // otherwise never fire on the first application.
      this.IsApplied = true;
      if (this.m_timeType == TimeType.EffectTime && this.GameData.DurationType == StatusEffectDurationType.UseDurationTime && this.GameData.Duration > float.Epsilon)
        SingletonBehavior<TacticalModeManager>.Instance.LockTurn(this);
      this.NotifyEvent(StatusEffectEventType.OnApply, null);
      if (!DataObject.IsNullOrEmpty(GameData.MaterialReplacement))
        this.GameData.MaterialReplacement.Replace(this.Target.GetStatusEffectTargetGameObject());
      GenericAbility originAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
      if (originAbility != null)
        originAbility.HandleOnMyEffectApplied(this);
      float calculatedValue = (float) this.CalculateValue(null);
      StatusEffectApplyClear.FireApply(this, calculatedValue * ratio);
      this.FireVisualEffect(StatusEffectVisualEffectEvent.OnApply, false);
      StatusEffectAudioManager.Instance.PlayProc(this);
      if ((double) ratio <= 0.0)
        return;
      // For each keyword, only the first matching chatter entry is started.
      for (int keywordIndex = 0; keywordIndex < this.GameData.Keywords.Count; ++keywordIndex)
      {
        for (int chatterIndex = 0; chatterIndex < StatusEffectManagerGameData.Instance.KeywordToChatter.Length; ++chatterIndex)
        {
          if (this.GameData.Keywords[keywordIndex] == StatusEffectManagerGameData.Instance.KeywordToChatter[chatterIndex].Keyword)
          {
            SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(StatusEffectManagerGameData.Instance.KeywordToChatter[chatterIndex].Chatter, this.Target.GetStatusEffectTargetGameObject(), false);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Applies only the change in trigger value. For example, an additive adjustment of 5 going
    /// from one to two triggers adds 10 minus 5, which is 5. Types that StatusEffectApplyClear does
    /// not mark for re-apply on triggers get nothing.
    /// </summary>
    private void ApplyTriggerDifference(float oldTriggerValue)
    {
      float difference = this.CalculateTriggerValue() - oldTriggerValue;
      if (!StatusEffectApplyClear.ShouldReApplyOnTriggers(this.GameData.StatusEffectType))
        return;
      StatusEffectApplyClear.FireApply(this, difference);
    }

    /// <summary>
    /// Unlocks the turn even when the effect is not applied. Otherwise it undoes what ApplyEffect
    /// did, firing the clear with the current calculated value, and resets IsApplied last.
    /// </summary>
    private void ClearEffect()
    {
      if (SingletonBehavior<TacticalModeManager>.Instance != null)
        SingletonBehavior<TacticalModeManager>.Instance.UnlockTurn(this);
      if (!this.IsApplied)
        return;
      // Raised while IsApplied is still true, since NotifyEvent ignores effects that are not
      // applied.
      if ((double) this.ApplicationTime >= 0.0)
        this.NotifyEvent(StatusEffectEventType.OnClear, null);
      if (!DataObject.IsNullOrEmpty(GameData.MaterialReplacement))
        this.GameData.MaterialReplacement.Restore(this.Target.GetStatusEffectTargetGameObject());
      GenericAbility originAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
      if (originAbility != null)
        originAbility.HandleOnMyEffectRemoved(this);
      StatusEffectApplyClear.FireClear(this, (float) this.CalculateValue(null));
      this.IsApplied = false;
    }

    /// <summary>
    /// Raises OnInterval, then applies unless this is a stacked copy whose game data keeps stacked
    /// children from applying. ApplyOverTime spreads the value over the duration. For example, an
    /// interval of 2 over a duration of 10 applies 0.2 per tick, so five ticks add up to the whole
    /// value. IntervalTicks rises even when nothing is applied.
    /// </summary>
    private void ApplyTick()
    {
      this.NotifyEvent(StatusEffectEventType.OnInterval, null);
      if (this.StackedParent == null || this.GameData.StackedChildrenApplyEffects)
      {
        if (this.GameData.ApplicationType == StatusEffectApplyType.ApplyOnTick)
          this.ApplyEffect(1f);
        else if (this.GameData.ApplicationType == StatusEffectApplyType.ApplyOverTime)
        {
          if ((double) this.TotalDuration > 0.0)
          {
            // The ratio uses the game data duration, while the guard checks the calculated
            // TotalDuration.
            float ratio = this.EffectiveIntervalRate / this.GameData.Duration;
            this.ApplyEffect(ratio);
          }
          else
            Debug.LogError("Status effect '" + this.GameData.DebugName + "' with ApplicationType 'ApplyOverTime' must have a duration.", null);
        }
      }
      ++this.IntervalTicks;
    }

    /// <summary>
    /// Applies what is left on expiry. ApplyOnTick applies the unfinished fraction of an interval;
    /// for example, 1 second into a 4-second interval gives 0.25. ApplyOverTime applies the total
    /// modulo the interval, divided by the duration; for example, total 9, interval 2 and duration
    /// 9 give 1/9. ApplyAtEnd applies the full value.
    /// </summary>
    private void ApplyFinalTick()
    {
      if (this.StackedParent != null && !this.GameData.StackedChildrenApplyEffects)
        return;
      if (this.GameData.ApplicationType == StatusEffectApplyType.ApplyOnTick)
      {
        if ((double) this.GameData.IntervalRate.Interval <= 0.0)
          return;
        this.ApplyEffect(this.IntervalTimer / this.EffectiveIntervalRate);
      }
      else if (this.GameData.ApplicationType == StatusEffectApplyType.ApplyOverTime)
      {
        if ((double) this.GameData.IntervalRate.Interval <= 0.0)
          return;
        this.ApplyEffect(this.TotalDuration % this.EffectiveIntervalRate / this.GameData.Duration);
      }
      else
      {
        if (this.GameData.ApplicationType != StatusEffectApplyType.ApplyAtEnd)
          return;
        this.ApplyEffect(1f);
      }
    }

    /// <summary>
    /// An effect that triggers on an event and resets when it times out loses one trigger level
    /// instead of being removed.
    /// </summary>
    private void RemoveBecauseDurationExpired()
    {
      if (this.GameData.TriggerAdjustment.TriggerOnEvent != StatusEffectEventType.None && this.GameData.TriggerAdjustment.ResetTriggerOnEffectTimeout)
        this.OffTrigger();
      else
        this.Remove();
    }

    /// <summary>
    /// A stacked copy asks its parent to remove it. The parent unlinks it and calls Remove again,
    /// and this time the call reaches the target's manager. If the parent does not list it, nothing
    /// more happens.
    /// </summary>
    public void Remove()
    {
      SingletonBehavior<TacticalModeManager>.Instance.UnlockTurn(this);
      if (this.Target == null)
        Debug.LogError("Tried to remove status effect '" + this.GameData.DebugName + "' from a null Target.", null);
      else if (this.StackedParent != null)
        this.StackedParent.RemoveStackedEffect(this);
      else
        this.Target.StatusEffectManager.ClearStatusEffect(this);
    }

    /// <summary>
    /// Climbs to the top of the stack and clears from there, passing true as the third argument to
    /// ClearStatusEffect.
    /// </summary>
    public void RemoveWithAllStacks()
    {
      if (this.Target == null)
        Debug.LogError("Tried to remove status effect '" + this.GameData.DebugName + "' from a null Target.", null);
      else if (this.StackedParent != null)
        this.StackedParent.RemoveWithAllStacks();
      else
        this.Target.StatusEffectManager.ClearStatusEffect(this, false, true);
    }

    /// <summary>
    /// Refuses when MaxStackQuantity is non-zero and StackCount has reached it; for example, with a
    /// maximum of 3 and two copies already stacked, the count is 3 and the call fails. A maximum of
    /// 0 means no limit. The instance and its own stacked copies are all adopted directly, keeping
    /// the stack one level deep. If this instance was among them, its parent link is cleared
    /// instead of adding it to itself.
    /// </summary>
    public bool StackEffect(StatusEffectInstance instance)
    {
      if (this.GameData.MaxStackQuantity != 0 && this.StackCount >= this.GameData.MaxStackQuantity)
        return false;
      instance.StackedParent = this;
      this.m_stackedEffects.Add(instance);
      for (int index = 0; index < instance.m_stackedEffects.Count; ++index)
      {
        StatusEffectInstance stackedEffect = instance.m_stackedEffects[index];
        if (stackedEffect == this)
        {
          this.StackedParent = null;
        }
        else
        {
          stackedEffect.StackedParent = this;
          this.m_stackedEffects.Add(stackedEffect);
        }
      }
      instance.ClearStackedEffects();
      return true;
    }

    /// <summary>
    /// Does nothing for an instance not in the list. The parent link is cleared before Remove so
    /// the call goes to the target's manager and does not loop back here.
    /// </summary>
    public void RemoveStackedEffect(StatusEffectInstance instance)
    {
      if (!this.m_stackedEffects.Remove(instance))
        return;
      instance.StackedParent = null;
      instance.Remove();
    }

    public void ClearStackedEffects()
    {
      this.m_stackedEffects.Clear();
    }

    /// <summary>
    /// Needs an origin. Without an attack override, it allocates the game data attack owned by the
    /// origin's owner and resolves it at once against target. With an override, it resolves copies
    /// of the owner AIController's attacks: Primary uses the primary attack, Secondary the
    /// secondary, and FullAttack both, marked as a full attack.
    /// </summary>
    public void PerformAttack(GameObject target)
    {
      if (this.Origin == null)
        return;
      if (this.GameData.AttackOverrideValue == OverrideAttackValue.None)
      {
        AttackBase attackBase = AttackManager.AllocateAttack(this.GameData.AttackValue, this.Origin.GetStatusEffectOriginGameObjectOwner());
        if (attackBase == null)
          return;
        attackBase.Origin = this;
        attackBase.Empowered = this.Empowered;
        attackBase.CannotForceRangeMiss = true;
        attackBase.ResolveImmediately(target);
      }
      else
      {
        AIController aiController = ComponentUtils.GetComponent<AIController>(this.Origin.GetStatusEffectOriginGameObjectOwner());
        if (!UnityObjectUtilities.IsNotNullGeneric(aiController))
          return;
        if (this.GameData.AttackOverrideValue == OverrideAttackValue.Primary || this.GameData.AttackOverrideValue == OverrideAttackValue.FullAttack)
        {
          AttackBase primaryAttack = aiController.GetPrimaryAttack();
          if (primaryAttack != null)
          {
            // The flags are set on a clone, so the controller's stored attack keeps its own
            // settings.
            AttackBase attackBase = primaryAttack.Clone();
            attackBase.TriggeringAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
            attackBase.CannotForceRangeMiss = true;
            attackBase.IsFullAttack = this.GameData.AttackOverrideValue == OverrideAttackValue.FullAttack;
            attackBase.ResolveImmediately(target);
          }
        }
        if (this.GameData.AttackOverrideValue != OverrideAttackValue.Secondary && this.GameData.AttackOverrideValue != OverrideAttackValue.FullAttack)
          return;
        AttackBase secondaryAttack = aiController.GetSecondaryAttack();
        if (secondaryAttack == null)
          return;
        AttackBase secondaryAttackCopy = secondaryAttack.Clone();
        secondaryAttackCopy.TriggeringAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
        secondaryAttackCopy.CannotForceRangeMiss = true;
        secondaryAttackCopy.IsFullAttack = this.GameData.AttackOverrideValue == OverrideAttackValue.FullAttack;
        secondaryAttackCopy.ResolveImmediately(target);
      }
    }

    /// <summary>
    /// Returns 0 when the origin's owner has no CharacterStats.
    /// </summary>
    public int GetCasterRelatedPowerLevel()
    {
      CharacterStats originStats = ComponentUtils.GetComponent<CharacterStats>(this.Origin.GetStatusEffectOriginGameObjectOwner());
      if (!UnityObjectUtilities.IsNotNullGeneric(originStats))
        return 0;
      return originStats.GetRelatedPowerLevel(IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin), false, 1f);
    }

    public float CalculateExtraValue(StatBreakdown breakdown = null)
    {
      return this.GameData.ExtraValue;
    }

    public AdjustedValue CalculateValue(StatBreakdown breakdown = null)
    {
      return this.CalculateValue(this.Origin, this.Target, this.Empowered, this.ShapeAdjust, breakdown);
    }

    /// <summary>
    /// Returns the cached value while UseLastCalculatedValue is set and a value exists. Null origin
    /// and target fall back to the instance's own. The base comes from the game data or from the
    /// value override. Trigger adjustments are then added or multiplied. Stacked copies are folded
    /// in by the type's operator, and DamageShield subtracts GeneralTracker. Every computed result
    /// refreshes the cache.
    /// </summary>
    public AdjustedValue CalculateValue(IStatusEffectOrigin origin, IStatusEffectTarget target, bool empowered, float shapeAdjust, StatBreakdown breakdown = null)
    {
      if (this.UseLastCalculatedValue && this.m_hasCachedCalculatedValue)
        return this.m_cachedCalculatedValue;
      if (origin == null)
        origin = this.Origin;
      if (target == null)
        target = this.Target;
      AdjustedValue adjustedValue = (this.OverriddenParameters & StatusEffectDataType.UsesValue) == StatusEffectDataType.None ? this.GameData.CalculateValue(origin, target, empowered, shapeAdjust, breakdown) : (AdjustedValue) StatBreakdown.SetBaseValue(breakdown, this.m_overrideValue);
      // For an additive type with ValueAdjustment 2 and three triggers, 6 is added. For a
      // multiplicative type, the adjustment raised to the trigger count multiplies the value.
      if (this.TriggerCount > 0 && (double) this.GameData.TriggerAdjustment.ValueAdjustment != 0.0)
      {
        if (StatusEffectManager.GetTypeData(this.GameData.StatusEffectType).OperatorType == StatusEffectStatModOperatorType.Add)
          adjustedValue.Add(this.CalculateTriggerValue());
        else
          adjustedValue.Multiply(this.CalculateTriggerValue());
      }
      StatusEffectStatModOperatorType operatorType = StatusEffectManager.GetTypeData(this.StatusEffectType).OperatorType;
      for (int index = 0; index < this.m_stackedEffects.Count; ++index)
      {
        // Each stacked copy is evaluated with this call's origin, target and flags, without a
        // breakdown.
        AdjustedValue other = this.m_stackedEffects[index].CalculateValue(origin, target, empowered, shapeAdjust, null);
        if (operatorType == StatusEffectStatModOperatorType.Add)
        {
          adjustedValue.BaseValue = adjustedValue.BaseValue + other.BaseValue;
          if (breakdown != null)
            breakdown.BaseValue = breakdown.BaseValue + other.BaseValue;
        }
        else if (operatorType == StatusEffectStatModOperatorType.Multiply)
        {
          // Multiplicative stacks are combined by adding both multipliers in step form and
          // converting the sum back, not by multiplying them directly.
          double steps = (double) Onyx.Math.MultiplierToSteps((float) adjustedValue) + (double) Onyx.Math.MultiplierToSteps(other.BaseValue);
          adjustedValue.BaseValue = Onyx.Math.StepsToMultiplier((float) steps);
          if (breakdown != null)
            breakdown.BaseValue = adjustedValue.BaseValue;
        }
        else if (operatorType == StatusEffectStatModOperatorType.MultiplySquareRoot)
        {
          // Same as above, except that the stacked copy contributes the square root of its value.
          double steps = (double) Onyx.Math.MultiplierToSteps((float) adjustedValue) + (double) Onyx.Math.MultiplierToSteps(Mathf.Sqrt(other.BaseValue));
          adjustedValue.BaseValue = Onyx.Math.StepsToMultiplier((float) steps);
          if (breakdown != null)
            breakdown.BaseValue = adjustedValue.BaseValue;
        }
      }
      // For example, a shield worth 20 with GeneralTracker 5 yields 15.
      if (this.StatusEffectType == StatusEffectType.DamageShield)
        adjustedValue -= this.GeneralTracker;
      this.m_cachedCalculatedValue = adjustedValue;
      this.m_hasCachedCalculatedValue = true;
      return adjustedValue;
    }

    /// <summary>
    /// Multiplicative types return the adjustment raised to TriggerCount; other types return
    /// adjustment times TriggerCount. With zero triggers that gives 1 or 0, which leaves the value
    /// unchanged.
    /// </summary>
    private float CalculateTriggerValue()
    {
      if (StatusEffectManager.GetTypeData(this.GameData.StatusEffectType).OperatorType == StatusEffectStatModOperatorType.Multiply)
        return (float) System.Math.Pow((double) this.GameData.TriggerAdjustment.ValueAdjustment, TriggerCount);
      return this.GameData.TriggerAdjustment.ValueAdjustment * TriggerCount;
    }

    /// <summary>
    /// A non-zero game data override wins. Otherwise it uses the penetration of an attack in the
    /// origin chain, and failing that the global default.
    /// </summary>
    public float CalculatePenetration(StatBreakdown breakdown = null)
    {
      if ((double) this.GameData.OverridePenetration != 0.0)
        return this.GameData.OverridePenetration;
      AttackBase attackBase = IStatusEffectOriginUtility.GetOriginOfType<AttackBase>(this.Origin);
      if (attackBase != null)
        return (float) attackBase.GetPenetrationRating(breakdown);
      return GlobalGameSettingsGameData.Instance.StatusEffectDefaultPenetration;
    }

    public bool IsAfflictionOfType(AfflictionTypeGameData afflictionType)
    {
      if (this.AfflictionComponent != null)
        return this.AfflictionComponent.AfflictionType == afflictionType;
      return false;
    }

    /// <summary>
    /// True only for the two movement rate types when the base value, override or game data, is
    /// below zero. UpdateTick uses it to apply the target's negative-movement tick multiplier.
    /// </summary>
    public bool IsNegativeMovementEffect
    {
      get
      {
        if ((this.GameData.StatusEffectType == StatusEffectType.MovementRate || this.GameData.StatusEffectType == StatusEffectType.MovementRateMult) && (double) this.GetBaseValue(null) < 0.0)
          return true;
        return false;
      }
    }

    /// <summary>
    /// Passes the game data filter first. HideIfNoValue hides a neutral value: 0 for additive types
    /// and 1 for the rest. The origin chain then decides. An attack, or an effect that spawns no
    /// children, shows it, and an ability shows it unless flagged HideFromUI. An item or item mod
    /// origin hides it only when the target owns that origin, as with a self-applied item effect.
    /// </summary>
    public bool GetShowInUI(StatusEffectFormatMode mode, bool advancedMode)
    {
      if (!this.GameData.GetShowInUI(mode, advancedMode))
        return false;
      if (this.GameData.HideIfNoValue && StatusEffectManager.DoesStatusEffectTypeUseParameter(this.GameData.StatusEffectType, StatusEffectDataType.UsesValue))
      {
        if (StatusEffectManager.GetTypeData(this.GameData.StatusEffectType).OperatorType == StatusEffectStatModOperatorType.Add)
        {
          if ((double) this.Value == 0.0)
            return false;
        }
        else if ((double) this.Value == 1.0)
          return false;
      }
      bool fromItem = false;
      for (IStatusEffectOrigin origin = this.Origin; origin != null; origin = origin.GetOrigin())
      {
        StatusEffectInstance statusEffectInstance = origin as StatusEffectInstance;
        if (origin is AttackBase || statusEffectInstance != null && statusEffectInstance.GameData.UseStatusEffectValueAs == StatusEffectChildUsageType.None)
          return true;
        GenericAbility genericAbility = origin as GenericAbility;
        if (genericAbility != null)
          return !genericAbility.GenericAbilityData.HideFromUI;
        if (origin is Equippable || origin is ItemMod)
        {
          fromItem = true;
          break;
        }
      }
      return this.Origin == null || this.Target.GetStatusEffectTargetGameObject() != this.Origin.GetStatusEffectOriginGameObjectOwner() || !fromItem;
    }

    /// <summary>
    /// Checked in priority order: the fixed concentration sprite, the affliction's own icon, the
    /// cached icon origin, any icon in the origin chain, and finally the missing-icon sprite.
    /// </summary>
    public SpriteKey GetSpriteIcon()
    {
      if (this.GameData.StatusEffectType == StatusEffectType.Concentration)
        return SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ICO_status_concentration");
      if (this.AfflictionComponent != null && AfflictionComponent != AfflictionComponent.Empty && !string.IsNullOrEmpty(this.AfflictionComponent.Icon))
        return this.AfflictionComponent.GetSpriteIcon();
      if (this.CachedIconOrigin != null)
        return this.CachedIconOrigin.GetSpriteIcon();
      IIcon iconOrigin = IStatusEffectOriginUtility.GetOriginOfType<IIcon>(this.Origin);
      if (iconOrigin != null)
        return iconOrigin.GetSpriteIcon();
      return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.AbilityIcons, "missing_icon");
    }

    /// <summary>
    /// Checked in priority order: the affliction name when its DisplayName index is zero or more,
    /// an origin that supplies an effect-origin name, the cached name origin, and any named origin.
    /// A fixed error string is the last resort.
    /// </summary>
    public string GetName(Gender gender)
    {
      if (this.AfflictionComponent != null && AfflictionComponent != AfflictionComponent.Empty && this.AfflictionComponent.DisplayName >= 0)
        return this.AfflictionComponent.GetDisplayName();
      if (this.CachedDisplayNameOrigin is IStatusEffectOriginDisplayName)
        return ((IStatusEffectOriginDisplayName) this.CachedDisplayNameOrigin).GetNameAsEffectOrigin();
      if (this.CachedDisplayNameOrigin != null)
        return this.CachedDisplayNameOrigin.GetName(gender);
      IDisplayName nameOrigin = IStatusEffectOriginUtility.GetOriginOfType<IDisplayName>(this.Origin);
      if (nameOrigin != null)
        return nameOrigin.GetName(gender);
      return "*StatusEffectNameError*";
    }

    /// <summary>
    /// The reverse of GetSpriteIcon's order, so a bundle shows its origin's icon before
    /// concentration or affliction icons.
    /// </summary>
    public SpriteKey GetBundleSpriteIcon()
    {
      if (this.CachedIconOrigin != null)
        return this.CachedIconOrigin.GetSpriteIcon();
      IIcon iconOrigin = IStatusEffectOriginUtility.GetOriginOfType<IIcon>(this.Origin);
      if (iconOrigin != null)
        return iconOrigin.GetSpriteIcon();
      if (this.GameData.StatusEffectType == StatusEffectType.Concentration)
        return SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ICO_status_concentration");
      if (this.AfflictionComponent != null && AfflictionComponent != AfflictionComponent.Empty && !string.IsNullOrEmpty(this.AfflictionComponent.Icon))
        return this.AfflictionComponent.GetSpriteIcon();
      return new SpriteKey(SingletonBehavior<UIAtlasManager>.Instance.AbilityIcons, "missing_icon");
    }

    /// <summary>
    /// Like GetName, but origin names come before the affliction name.
    /// </summary>
    public string GetBundleName(Gender gender)
    {
      if (this.CachedDisplayNameOrigin is IStatusEffectOriginDisplayName)
        return ((IStatusEffectOriginDisplayName) this.CachedDisplayNameOrigin).GetNameAsEffectOrigin();
      if (this.CachedDisplayNameOrigin != null)
        return this.CachedDisplayNameOrigin.GetName(gender);
      IDisplayName nameOrigin = IStatusEffectOriginUtility.GetOriginOfType<IDisplayName>(this.Origin);
      if (nameOrigin != null)
        return nameOrigin.GetName(gender);
      if (this.AfflictionComponent != null && AfflictionComponent != AfflictionComponent.Empty && this.AfflictionComponent.DisplayName >= 0)
        return this.AfflictionComponent.GetDisplayName();
      return "*StatusEffectNameError*";
    }

    /// <summary>
    /// An affliction becomes link text keyed by this instance's unique ID, showing the affliction
    /// name. Other effects use the shared formatter.
    /// </summary>
    public string GetDisplayString(StatusEffectFormatProvider formatProvider)
    {
      if (this.AfflictionComponent != null)
        return TextTagging.CreateLinkText(TextTagging.LinkProtocol.OnyxObject, this.GetUniqueID().ToString(), this.AfflictionComponent.GetDisplayName());
      return StatusEffectTextUtility.GetDisplayString(formatProvider, this);
    }

    /// <summary>
    /// One line for this effect unless its type is None, then one line per child. The trailing
    /// newline is trimmed.
    /// </summary>
    public string GetTooltipContent(GameObject owner, bool advancedMode)
    {
      string tooltipContent = string.Empty;
      StatusEffectFormatProvider formatProvider = new StatusEffectFormatProvider(this.Origin);
      if (this.StatusEffectType != StatusEffectType.None)
        tooltipContent = tooltipContent + StatusEffectTextUtility.GetDisplayString(formatProvider, this) + "\n";
      for (int index = 0; index < this.ChildEffects.Count; ++index)
        tooltipContent = tooltipContent + this.ChildEffects[index].GetDisplayString(formatProvider) + "\n";
      return tooltipContent.Trim();
    }

    public override string ToString()
    {
      if (!(GameData != null))
        return "null";
      return this.GameData.ToString();
    }

    /// <summary>
    /// Ignored while the effect is not applied. Stacked copies are notified first. When the trigger
    /// filter passes, a matching on-event triggers and a matching off-event untriggers; an event
    /// configured as both does both. The event is then broadcast through StatusEffectEvents.
    /// </summary>
    protected void NotifyEvent(StatusEffectEventType eventType, DamageInfo damageInfo = null)
    {
      if (!this.IsApplied)
        return;
      for (int index = this.m_stackedEffects.Count - 1; index >= 0; --index)
        this.m_stackedEffects[index].NotifyEvent(eventType, damageInfo);
      if (this.CheckTriggerParams(damageInfo))
      {
        if (this.GameData.TriggerAdjustment.TriggerOnEvent == eventType)
          this.OnTrigger();
        if (this.GameData.TriggerAdjustment.TriggerOffEvent == eventType)
          this.OffTrigger();
      }
      StatusEffectEvents.FireEvent(this, eventType, damageInfo);
    }

    public IStatusEffectOrigin GetOrigin()
    {
      return this.Origin;
    }

    public GameObject GetStatusEffectOriginGameObjectOwner()
    {
      if (this.Origin == null)
        return null;
      return this.Origin.GetStatusEffectOriginGameObjectOwner();
    }

    public float GetStatusEffectDurationOverride()
    {
      if (this.Origin == null)
        return 0.0f;
      return this.Origin.GetStatusEffectDurationOverride();
    }

    public void OnEffectClear(StatusEffectInstance statusEffect)
    {
      if (this.Origin == null)
        return;
      this.Origin.OnEffectClear(statusEffect);
    }

    /// <summary>
    /// Fires every game data visual bound to this event on the target. With loopingOnly set, only
    /// looping entries are fired.
    /// </summary>
    public void FireVisualEffect(StatusEffectVisualEffectEvent effectEvent, bool loopingOnly = false)
    {
      for (int index = 0; index < this.GameData.VisualEffects.Length; ++index)
      {
        StatusEffectVisualEffect visualEffect = this.GameData.VisualEffects[index];
        if (visualEffect.Event == effectEvent && (!loopingOnly || visualEffect.Loop))
          this.FireVisualEffect(visualEffect, this.Target.GetStatusEffectTargetGameObject());
      }
    }

    /// <summary>
    /// Looping effects are recorded so ClearVisualEffects can end them; one-shot effects are not
    /// tracked.
    /// </summary>
    private void FireVisualEffect(StatusEffectVisualEffect effectData, GameObject primaryMapObj)
    {
      GenericAbility originAbility = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(this.Origin);
      if (effectData.Loop)
      {
        GameObject loopingEffect = GameUtilities.FireLoopingEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, originAbility, primaryMapObj.transform.position, 1f, primaryMapObj.transform.rotation, primaryMapObj, null, effectData.MeshType);
        this.m_appliedFX.Add(loopingEffect);
      }
      else
        GameUtilities.FireVisualEffect(effectData.VisualEffect, effectData.AttachPoint, effectData.AttachMode, originAbility, primaryMapObj.transform.position, 1f, primaryMapObj.transform.rotation, primaryMapObj, null, effectData.MeshType, false);
    }

    /// <summary>
    /// Ends current loops first so they are not doubled. A full restart replays the apply visuals
    /// and then the start visuals.
    /// </summary>
    public void RestartVisualEffects(bool loopingOnly = false)
    {
      this.ClearVisualEffects();
      if (loopingOnly)
        this.FireVisualEffect(StatusEffectVisualEffectEvent.OnStart, true);
      else
      {
        this.FireVisualEffect(StatusEffectVisualEffectEvent.OnApply, false);
        this.FireVisualEffect(StatusEffectVisualEffectEvent.OnStart, false);
      }
    }

    /// <summary>
    /// Entries that are already null are skipped, and the list is emptied in every case.
    /// </summary>
    public void ClearVisualEffects()
    {
      for (int index = 0; index < this.m_appliedFX.Count; ++index)
      {
        if (this.m_appliedFX[index] != null)
          GameUtilities.EndVisualEffect(this.m_appliedFX[index], 0.0f);
      }
      this.m_appliedFX.Clear();
    }

    /// <summary>
    /// At start, fires the on-trigger when its condition already holds, as if the event had just
    /// happened. Movement checks read the target's Mover directly, health checks compare the health
    /// ratio with ParamValue, and engagement fires once per current engager. For example, two
    /// engagers raise TriggerCount by two.
    /// </summary>
    private void CheckEnableWhileTriggers()
    {
      if (this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.OnMovementStart)
      {
        if (this.Target.GetStatusEffectTargetGameObject().GetComponent<Mover>().IsMoving)
          this.OnTrigger();
      }
      else if (this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.OnMovementEnd)
      {
        if (!this.Target.GetStatusEffectTargetGameObject().GetComponent<Mover>().IsMoving)
          this.OnTrigger();
      }
      else if (this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.OnHealthPercentBelow)
      {
        Health targetHealth = this.Target.GetStatusEffectTargetGameObject().GetComponent<Health>();
        if (UnityObjectUtilities.IsNotNullGeneric(targetHealth) && (double) targetHealth.CurrentHealthRatio < (double) this.GameData.TriggerAdjustment.ParamValue)
          this.OnTrigger();
      }
      else if (this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.OnHealthPercentAbove)
      {
        Health targetHealth = this.Target.GetStatusEffectTargetGameObject().GetComponent<Health>();
        if (UnityObjectUtilities.IsNotNullGeneric(targetHealth) && (double) targetHealth.CurrentHealthRatio > (double) this.GameData.TriggerAdjustment.ParamValue)
          this.OnTrigger();
      }
      else if (this.GameData.TriggerAdjustment.TriggerOnEvent == StatusEffectEventType.StartsAttackingSameTargetAsAlly)
      {
        AIController targetAI = this.Target.GetStatusEffectTargetGameObject().GetComponent<AIController>();
        if (UnityObjectUtilities.IsNotNullGeneric(targetAI) && targetAI.IsAttackingSameTargetAsAlly)
          this.OnTrigger();
      }
      else
      {
        if (this.GameData.TriggerAdjustment.TriggerOnEvent != StatusEffectEventType.OnEngagedByOther)
          return;
        AIController targetAI = this.Target.GetStatusEffectTargetGameObject().GetComponent<AIController>();
        if (!UnityObjectUtilities.IsNotNullGeneric(targetAI))
          return;
        int engagedBy = targetAI.EngagedBy.Count;
        for (int index = 0; index < engagedBy; ++index)
          this.OnTrigger();
      }
    }

    /// <summary>
    /// When the attack filter is on, an event passes only with damage info whose attack matches the
    /// effect's filter. Without the filter, every event passes.
    /// </summary>
    private bool CheckTriggerParams(DamageInfo damageInfo)
    {
      if (this.GameData.TriggerAdjustment.ValidateWithAttackFilter && (damageInfo == null || !StatusEffectUtility.DoesStatusEffectAttackFilterMatch(this, damageInfo.AttackOrData)))
        return false;
      return true;
    }

    /// <summary>
    /// The threshold is ParamValue times maximum health, and an event fires only when health
    /// crosses it. For example, 0.5 of 100 gives 50: going from 60 to 40 raises
    /// OnHealthPercentBelow, and going from 40 to 60 raises OnHealthPercentAbove.
    /// </summary>
    private void CheckFireHealthThresholdEvents(float oldHealth)
    {
      Health targetHealth = this.Target.GetStatusEffectTargetGameObject().GetComponent<Health>();
      if (!UnityObjectUtilities.IsNotNullGeneric(targetHealth))
        return;
      float currentHealth = targetHealth.CurrentHealth;
      float thresholdHealth = this.GameData.TriggerAdjustment.ParamValue * targetHealth.MaxHealth;
      if ((double) oldHealth < (double) thresholdHealth && (double) currentHealth >= (double) thresholdHealth)
        this.NotifyEvent(StatusEffectEventType.OnHealthPercentAbove, null);
      else if ((double) oldHealth >= (double) thresholdHealth && (double) currentHealth < (double) thresholdHealth)
        this.NotifyEvent(StatusEffectEventType.OnHealthPercentBelow, null);
    }

    /// <summary>
    /// Health exactly at the ratio raises neither event.
    /// </summary>
    private void CheckEnableHealthThreshold()
    {
      Health targetHealth = this.Target.GetStatusEffectTargetGameObject().GetComponent<Health>();
      if (!UnityObjectUtilities.IsNotNullGeneric(targetHealth))
        return;
      if ((double) targetHealth.CurrentHealthRatio < (double) this.GameData.TriggerAdjustment.ParamValue)
        this.NotifyEvent(StatusEffectEventType.OnHealthPercentBelow, null);
      else if ((double) targetHealth.CurrentHealthRatio > (double) this.GameData.TriggerAdjustment.ParamValue)
        this.NotifyEvent(StatusEffectEventType.OnHealthPercentAbove, null);
    }

    public void NotifyOnAttacked(GameObject sender, CombatEventArgs args)
    {
      DamageInfo damage = args.Damage;
      if (damage == null)
        return;
      this.NotifyEvent(StatusEffectEventType.OnAttacked, damage);
    }

    /// <summary>
    /// OnDamaged fires when damage info is missing, or for a non-miss whose maximum damage is above
    /// zero. The threshold check then compares the target's health before the damage with its
    /// health now.
    /// </summary>
    public void NotifyOnDamaged(GameObject sender, CombatEventArgs args)
    {
      DamageInfo damage = args.Damage;
      if (damage == null || !damage.IsMiss && (double) damage.MaxDamage > 0.0)
        this.NotifyEvent(StatusEffectEventType.OnDamaged, damage);
      this.CheckFireHealthThresholdEvents(args.Damage.TargetOriginalHealth);
    }

    public void NotifyOnAttackEnter(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnActivateAttack, args.Damage);
    }

    public void NotifyOnAttackLaunch(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnLaunchesAttack, args.Damage);
    }

    public void NotifyOnPreCalculateDamageDealt(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnBeforeAttackRollCalculated, null);
    }

    /// <summary>
    /// Always raises the general event, then one result-specific event when an attack exists. A
    /// miss fires only if the trigger filter passes. Plain and critical hits also raise the
    /// combined hit-or-critical event.
    /// </summary>
    public void NotifyOnPostCalculateDamageTaken(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnPostDamageCalculated, args.Damage);
      if (args.Damage.Attack == null)
        return;
      if (args.Damage.IsMiss && this.CheckTriggerParams(args.Damage))
        this.NotifyEvent(StatusEffectEventType.OnMissed, args.Damage);
      else if (args.Damage.IsGraze)
      {
        this.NotifyEvent(StatusEffectEventType.OnGrazed, args.Damage);
      }
      else if (args.Damage.IsPlainHit)
      {
        this.NotifyEvent(StatusEffectEventType.OnPlainHit, args.Damage);
        this.NotifyEvent(StatusEffectEventType.OnHitOrCriticallyHit, args.Damage);
      }
      else if (args.Damage.IsCriticalHit)
      {
        this.NotifyEvent(StatusEffectEventType.OnCriticallyHit, args.Damage);
        this.NotifyEvent(StatusEffectEventType.OnHitOrCriticallyHit, args.Damage);
      }
    }

    public void NotifyOnPreCalculateDamageTaken(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnWillTakeDamage, args.Damage);
    }

    public void NotifyOnBeforeDamageCalculation(GameObject sender, CombatEventArgs args)
    {
      this.NotifyEvent(StatusEffectEventType.OnBeforeDamageCalculation, args.Damage);
    }

    /// <summary>
    /// Covers the attacker side. Hostile attacks also raise crit and hit events, and primary or
    /// secondary variants when the attack's data matches the attacker's primary or secondary
    /// attack.
    /// </summary>
    public void NotifyOnPostCalculateDamageDealt(GameObject sender, CombatEventArgs args)
    {
      if (args.Damage.Attack != null)
        this.NotifyEvent(StatusEffectEventType.OnPostAttackRollCalculated, args.Damage);
      if (args.Damage.FinalAdjustedDamage > 0.0)
        this.NotifyEvent(StatusEffectEventType.OnDealsDamage, args.Damage);
      if (args.Damage.Attack != null && args.Damage.AttackIsHostile)
      {
        CharacterStats attackerStats = ComponentUtils.GetComponent<CharacterStats>(args.Damage.Attacker);
        if (args.Damage.IsCriticalHit)
        {
          this.NotifyEvent(StatusEffectEventType.OnScoringCriticalHit, args.Damage);
          if (UnityObjectUtilities.IsNotNullGeneric(attackerStats) && attackerStats.PrimaryAttack != null && attackerStats.PrimaryAttack.AttackData == args.Damage.Attack.AttackData)
            this.NotifyEvent(StatusEffectEventType.OnPrimaryAttackCrit, args.Damage);
          else if (UnityObjectUtilities.IsNotNullGeneric(attackerStats) && attackerStats.SecondaryAttack != null && attackerStats.SecondaryAttack.AttackData == args.Damage.Attack.AttackData)
            this.NotifyEvent(StatusEffectEventType.OnSecondaryAttackCrit, args.Damage);
        }
        if (args.Damage.IsCriticalHit || args.Damage.IsPlainHit)
        {
          this.NotifyEvent(StatusEffectEventType.OnScoringHitOrCriticalHit, args.Damage);
          if (UnityObjectUtilities.IsNotNullGeneric(attackerStats) && attackerStats.PrimaryAttack != null && attackerStats.PrimaryAttack.AttackData == args.Damage.Attack.AttackData)
            this.NotifyEvent(StatusEffectEventType.OnPrimaryAttackHit, args.Damage);
          else if (UnityObjectUtilities.IsNotNullGeneric(attackerStats) && attackerStats.SecondaryAttack != null && attackerStats.SecondaryAttack.AttackData == args.Damage.Attack.AttackData)
            this.NotifyEvent(StatusEffectEventType.OnSecondaryAttackHit, args.Damage);
        }
        if (!args.Damage.IsMiss)
          this.NotifyEvent(StatusEffectEventType.OnScoringGrazeHitOrCriticalHit, args.Damage);
      }
    }

    public void NotifyOnHealed(GameObject sender, CombatEventArgs args)
    {
      this.CheckFireHealthThresholdEvents(args.Damage.TargetOriginalHealth);
    }

    public void NotifyOnMovementStarted(Mover sender)
    {
      this.NotifyEvent(StatusEffectEventType.OnMovementStart, null);
    }

    public void NotifyOnMovementStopped(Mover sender)
    {
      this.NotifyEvent(StatusEffectEventType.OnMovementEnd, null);
    }

    public void NotifyOnKill(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnScoringKill, e.Damage);
    }

    /// <summary>
    /// Removes the whole stack on any rest when ClearOnRest is set, or on a full-restore food rest
    /// when ClearOnFoodRest is set.
    /// </summary>
    public void NotifyOnRest(GameObject sender, RestEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnRest, null);
      if (this.GameData.ClearOnRest)
        this.RemoveWithAllStacks();
      else if (this.GameData.ClearOnFoodRest && e.IsFullRestore)
        this.RemoveWithAllStacks();
    }

    public void NotifyOnEngagedByOther(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnEngagedByOther, e.Damage);
    }

    public void NotifyOnEngagementByOtherBroken(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnEngagementByOtherBroken, e.Damage);
    }

    public void NotifyOnEngageOther(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnEngageOther, e.Damage);
    }

    public void NotifyOnEngageOtherBroken(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnEngageOtherBroken, e.Damage);
    }

    public void NotifyOnPostIncomingAttackRoll(object sender, CombatEventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnPostIncomingAttackRoll, e.Damage);
    }

    /// <summary>
    /// Only primary and secondary weapon slots count. Swapping a summoned weapon raises only the
    /// general weapon change event.
    /// </summary>
    public void NotifyOnEquipmentChanged(GameObject sender, EquipmentChangedEventArgs e)
    {
      if (e.Slot != EquipmentSlot.PrimaryWeapon && e.Slot != EquipmentSlot.SecondaryWeapon)
        return;
      this.NotifyEvent(StatusEffectEventType.OnWeaponChange, null);
      if (e.IsSwappingSummonedWeapon)
        return;
      this.NotifyEvent(StatusEffectEventType.OnWeaponChangeToNonSummoned, null);
    }

    public void NotifyOnAttackingSameTargetAsAllyStateChange(GameObject sender, bool state)
    {
      if (state)
        this.NotifyEvent(StatusEffectEventType.StartsAttackingSameTargetAsAlly, null);
      else
        this.NotifyEvent(StatusEffectEventType.StopsAttackingSameTargetAsAlly, null);
    }

    /// <summary>
    /// OnUnconscious fires only when the target's Health reports dead or unconscious. Removal
    /// depends solely on ClearOnDeath.
    /// </summary>
    public void NotifyOnDeathOrUnconscious(GameObject sender, CombatEventArgs args)
    {
      DamageInfo damage = args.Damage;
      Health targetHealth = this.Target.GetStatusEffectTargetGameObject().GetComponent<Health>();
      if (UnityObjectUtilities.IsNotNullGeneric(targetHealth) && targetHealth.IsDeadOrUnconscious)
        this.NotifyEvent(StatusEffectEventType.OnUnconscious, damage);
      if (!this.GameData.ClearOnDeath)
        return;
      this.RemoveWithAllStacks();
    }

    /// <summary>
    /// Reacts only when the target belongs to the team that suffered the death and its AI
    /// controller is in combat.
    /// </summary>
    public void NotifyOnTeamDeath(GameObject sender, TeamGameData team)
    {
      GameObject statusEffectTargetGameObject = this.Target.GetStatusEffectTargetGameObject();
      Faction targetFaction = ComponentUtils.GetComponent<Faction>(statusEffectTargetGameObject);
      if (!UnityObjectUtilities.IsNotNullGeneric(targetFaction) || targetFaction.CurrentTeam != team || !UnityObjectUtilities.IsNotNullGeneric(targetFaction.AIController) || !targetFaction.AIController.IsInCombat)
        return;
      this.NotifyEvent(StatusEffectEventType.OnAllyKO, null);
    }

    public void NotifyOnWoundAdded(object sender, EventArgs e)
    {
      this.NotifyEvent(StatusEffectEventType.OnWoundAdded, null);
    }

    /// <summary>
    /// Only expiries of timed effects count.
    /// </summary>
    public void NotifyHostileEffectExpired(GameObject sender, StatusEffectInstance expiredEffect)
    {
      if (expiredEffect.GameData.DurationType != StatusEffectDurationType.UseDurationTime)
        return;
      this.NotifyEvent(StatusEffectEventType.OnHostileEffectExpired, null);
    }

    /// <summary>
    /// Effects that clear on death are removed with their stacks; others keep running but lose
    /// their visuals.
    /// </summary>
    public void NotifyCharacterDestroyed()
    {
      if (this.GameData.ClearOnDeath)
        this.RemoveWithAllStacks();
      else
        this.ClearVisualEffects();
    }

    public void NotifySuccessfulInterruptScored(object sender, DamageInfo e)
    {
      this.NotifyEvent(StatusEffectEventType.OnSuccessfulInterrupt, e);
    }

    public FormattableTarget GetSelfTarget()
    {
      return this.Origin.GetSelfTarget();
    }

    /// <summary>
    /// Every field is NonSerialized even though the class is Serializable, so these values reach
    /// disk only through the explicit Save and Load. The defaults set the state of a fresh
    /// instance: empty game data and IDs, damage type All, BundleId -1 and DurationScale 1.
    /// </summary>
    [Serializable]
    private class PersistentData
    {
      [NonSerialized]
      public bool IsApplied;
      [NonSerialized]
      public float TimeActive;
      [NonSerialized]
      public float IntervalTimer;
      [NonSerialized]
      public int IntervalTicks;
      [NonSerialized]
      public float ApplicationTime;
      [NonSerialized]
      public int TriggerCount;
      [NonSerialized]
      public int SuspendCount;
      [NonSerialized]
      public float BonusDuration;
      [NonSerialized]
      public float GeneralTracker;
      [NonSerialized]
      public StatusEffectDataType OverriddenParameters;
      [NonSerialized]
      public float m_overrideValue;
      [NonSerialized]
      public bool OverriddenDuration;
      [NonSerialized]
      public float m_overrideTotalDuration;
      [NonSerialized]
      public StatusEffectGameData GameData = StatusEffectGameData.Empty;
      [NonSerialized]
      public Guid OriginID = Guid.Empty;
      [NonSerialized]
      public Guid TargetID = Guid.Empty;
      [NonSerialized]
      public List<Guid> ChildEffectIDs = new List<Guid>();
      [NonSerialized]
      public DamageType m_overrideDamageType = DamageType.All;
      [NonSerialized]
      public int BundleId = -1;
      [NonSerialized]
      public float DurationScale = 1f;
      [NonSerialized]
      public Guid ParentEffectID = Guid.Empty;
      [NonSerialized]
      public Guid StackedParentID = Guid.Empty;
      [NonSerialized]
      public List<Guid> StackedEffectIDs = new List<Guid>();
      [NonSerialized]
      public Guid GameDataOriginID = Guid.Empty;
      [NonSerialized]
      public List<KeywordGameData> m_serializedOriginCachedKeywords = new List<KeywordGameData>();

      public PersistentData()
      {
      }
    }
  }
}
