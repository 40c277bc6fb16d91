/*
 * Runs mod-supplied condition scripts each time a level finishes loading, and keeps across binary
 * saves which hooks have run or had their condition hold. OnyxAwake loads the hook list and
 * subscribes to level-load and game-data-reload events. OnFinalizeLevelLoaded then filters each
 * hook through the m_run and m_succeeded sets. Those sets hold the live state, but Save and
 * SaveJson write only the persisted lists, so PreSave must copy the sets into the lists first.
 * Load fills only the lists, so PostLoad must follow it to copy them back into the sets.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class ModScriptHookManager : SingletonBehavior<ModScriptHookManager>, IPersistentData, IPersistentDataJson
	{
		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// These lists are left out of field serialization and reach saves only through Save
			/// and the Load path below.
			/// </summary>
			[NonSerialized]
			public List<Guid> RunHooks;
			[NonSerialized]
			public List<Guid> SucceededHooks;

			public PersistentData()
			{
				RunHooks = new List<Guid>();
				SucceededHooks = new List<Guid>();
			}
		}

		// Saved Data
		public const int SaveVersion = 1;
		[NonSerialized] private int m_loadVersion;
		[HideInInspector] private PersistentData m_persistentModScriptHookManager = new PersistentData();

		private List<GameData.ModScriptHookGameData> m_hooks = new List<GameData.ModScriptHookGameData>();

		private HashSet<Guid> m_run = new HashSet<Guid>();
		private HashSet<Guid> m_succeeded = new HashSet<Guid>();

		public static readonly Guid TypeID = new Guid("0b93fb07-49bf-4493-b1e6-9afe4a86efff");
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}
		public virtual int GetSaveVersion()
		{
			return ModScriptHookManager.SaveVersion;
		}

		private List<Guid> RunHooks
		{
			get { return m_persistentModScriptHookManager.RunHooks; }
			set { m_persistentModScriptHookManager.RunHooks = value; }
		}
		private List<Guid> SucceededHooks
		{
			get { return m_persistentModScriptHookManager.SucceededHooks; }
			set { m_persistentModScriptHookManager.SucceededHooks = value; }
		}

		public virtual bool ShouldSave() { return true; }
		/// <summary>
		/// Each list is written as a count followed by that many GUIDs, run list first, in the
		/// order LoadVersion1 reads them back.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			PersistentUtils.WriteInt(writer, m_persistentModScriptHookManager.RunHooks.Count);
			for (int i = 0; i < m_persistentModScriptHookManager.RunHooks.Count; ++i)
			{
				PersistentUtils.WriteGuid(writer, m_persistentModScriptHookManager.RunHooks[i]);
			}

			PersistentUtils.WriteInt(writer, m_persistentModScriptHookManager.SucceededHooks.Count);
			for (int i = 0; i < m_persistentModScriptHookManager.SucceededHooks.Count; ++i)
			{
				PersistentUtils.WriteGuid(writer, m_persistentModScriptHookManager.SucceededHooks[i]);
			}
		}
        public virtual void SaveJson(StringBuilder writer)
        {
			// A comma goes only between values (never before index 0) and between the two arrays,
			// so an empty list writes an empty array.
			PersistentUtils.WriteJsonArrayBegin(writer, "RunHooks");
			for(int i = 0; i < m_persistentModScriptHookManager.RunHooks.Count; ++i)
			{
				if(i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentModScriptHookManager.RunHooks[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
			PersistentUtils.WriteJsonComma(writer);

			PersistentUtils.WriteJsonArrayBegin(writer, "SucceededHooks");
			for(int i = 0; i < m_persistentModScriptHookManager.SucceededHooks.Count; ++i)
			{
				if(i != 0)
				{
					PersistentUtils.WriteJsonComma(writer);
				}
				PersistentUtils.WriteJsonArrayValue(writer, m_persistentModScriptHookManager.SucceededHooks[i].ToString());
			}
			PersistentUtils.WriteJsonArrayEnd(writer);
		}

		public virtual void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

			// Only version 1 can be read; any other value throws after this object has already
			// been registered as loaded.
			switch (m_loadVersion)
			{
				case 1:
				{
					LoadVersion1(reader);
					break;
				}
				default:
				throw new Exception("Invalid version number " + version + " passed into ModScriptHookManager.");
			}
		}
		/// <summary>
		/// Nothing is read from jsonReader, so the lists keep whatever they already held.
		/// </summary>
		public virtual void LoadJson(JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
		}
		private void LoadVersion1(BinaryReader reader)
		{
			// Clearing first makes a load replace the earlier game's state instead of appending to
			// it.
			RunHooks.Clear();
			int run = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < run; ++i)
			{
				m_persistentModScriptHookManager.RunHooks.Add(PersistentUtils.ReadGuid(reader));
			}

			SucceededHooks.Clear();
			int succeeded = PersistentUtils.ReadInt(reader);
			for (int i = 0; i < succeeded; ++i)
			{
				m_persistentModScriptHookManager.SucceededHooks.Add(PersistentUtils.ReadGuid(reader));
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			m_hooks.Clear();
			// The list is filled here and refilled on every game-data reload, so it tracks the
			// currently loaded hook data.
			ResourceManager.GetGameDataObjects(m_hooks);

			GameState.OnFinalizeLevelLoaded.Subscribe(OnFinalizeLevelLoaded);

			ResourceManager.OnGameDataReloaded.Subscribe(OnGameDataReloaded);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();

			GameState.OnFinalizeLevelLoaded.Unsubscribe(OnFinalizeLevelLoaded);

			ResourceManager.OnGameDataReloaded.Unsubscribe(OnGameDataReloaded);
		}

		public void PreSave()
		{
			// The lists come from sets, so they hold no duplicates, and their order in the save is
			// not defined.
			RunHooks.Clear();
			RunHooks.AddRange(m_run);

			SucceededHooks.Clear();
			SucceededHooks.AddRange(m_succeeded);
		}
		public void PostLoad()
		{
			m_run.Clear();
			m_run.AddRange(RunHooks);

			m_succeeded.Clear();
			m_succeeded.AddRange(SucceededHooks);
		}

		private void OnFinalizeLevelLoaded(string level)
		{
			foreach (var hook in m_hooks)
			{
				if (null == hook)
				{
					continue;
				}

				// A hook with both flags is skipped if either set holds its ID. Example: with only
				// SucceedOnlyOnce set and a false condition, it is evaluated again on the next
				// level load; once the condition holds, it is skipped from then on.
				if (hook.RunOnlyOnce)
				{
					if (m_run.Contains(hook.ID))
					{
						continue;
					}
				}
				if (hook.SucceedOnlyOnce)
				{
					if (m_succeeded.Contains(hook.ID))
					{
						continue;
					}
				}

				// The ID is marked as run even when Script is null or the condition fails, so a
				// run-once hook is evaluated at most once.
				m_run.Add(hook.ID);
				if (null != hook.Script)
				{
					if (ScriptManager.EvaluateExpression(hook.Script.Conditional))
					{
						// The ID is recorded before the scripts execute, so it counts as succeeded
						// even if execution throws.
						m_succeeded.Add(hook.ID);
						ScriptManager.ExecuteScripts(hook.Script.Scripts);
					}
				}
			}
		}
		private void OnGameDataReloaded(string arg)
		{
			m_hooks.Clear();
			ResourceManager.GetGameDataObjects(m_hooks);
		}
    }
}
