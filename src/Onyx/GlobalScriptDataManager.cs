/*
 * Holds global scripts, global expressions and global preferences in three separate Guid-keyed
 * tables that callers fill from lists and then query by ID. The Add methods merge a list into its
 * table, skipping null entries and letting a later object with the same ID replace an earlier one,
 * so loading several lists in turn layers them. Lookups return null for unknown IDs, ClearAll
 * empties all three tables, and the GetAll methods hand out the tables' live value collections
 * rather than copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OEIFormats.GlobalScripts;

namespace Onyx
{
    public class GlobalScriptDataManager
    {
        private Dictionary<Guid, GlobalScriptData> m_globalScriptLookup = new Dictionary<Guid, GlobalScriptData>();
        private Dictionary<Guid, GlobalExpressionData> m_globalExpressionLookup = new Dictionary<Guid, GlobalExpressionData>();
        private Dictionary<Guid, GlobalPreferenceData> m_globalPreferenceLookup = new Dictionary<Guid, GlobalPreferenceData>();
        
        public GlobalScriptDataManager()
        {
        }
        
        /// <summary>
        /// Empties the tables in place; collections already returned by the GetAll methods will
        /// then enumerate as empty.
        /// </summary>
        public void ClearAll()
        {
            m_globalScriptLookup.Clear();
            m_globalExpressionLookup.Clear();
            m_globalPreferenceLookup.Clear();
        }

        public void AddGlobalScriptData(List<GlobalScriptData> globalScripts)
        {
            // A null list is ignored rather than treated as an error, so the table is left
            // unchanged.
            if (globalScripts == null)
            {
                return;
            }

            for (int i = 0; i < globalScripts.Count; ++i)
            {
                GlobalScriptData globalScript = globalScripts[i];
                if (globalScript != null)
                {
                    // Dictionary.Add throws on a duplicate key, so an existing ID is overwritten
                    // through the indexer instead; for a list holding A and then B with the same
                    // ID, B is what remains.
                    if (m_globalScriptLookup.ContainsKey(globalScript.ID))
                    {
                        m_globalScriptLookup[globalScript.ID] = globalScript;
                    }
                    else
                    {
                        m_globalScriptLookup.Add(globalScript.ID, globalScript);
                    }
                }

            }
        }

        public void AddGlobalExpressionData(List<GlobalExpressionData> globalExpressions)
        {
            if (globalExpressions == null)
            {
                return;
            }

            for (int i = 0; i < globalExpressions.Count; ++i)
            {
                GlobalExpressionData globalExpression = globalExpressions[i];
                if (globalExpression != null)
                {
                    if (m_globalExpressionLookup.ContainsKey(globalExpression.ID))
                    {
                        m_globalExpressionLookup[globalExpression.ID] = globalExpression;
                    }
                    else
                    {
                        m_globalExpressionLookup.Add(globalExpression.ID, globalExpression);
                    }
                }

            }
        }

        public void AddGlobalPreferenceData(List<GlobalPreferenceData> globalPreferences)
        {
            if (globalPreferences == null)
            {
                return;
            }

            for (int i = 0; i < globalPreferences.Count; ++i)
            {
                GlobalPreferenceData globalPreference = globalPreferences[i];
                if (globalPreference != null)
                {
                    if (m_globalPreferenceLookup.ContainsKey(globalPreference.ID))
                    {
                        m_globalPreferenceLookup[globalPreference.ID] = globalPreference;
                    }
                    else
                    {
                        m_globalPreferenceLookup.Add(globalPreference.ID, globalPreference);
                    }
                }
            }
        }
        
        public GlobalScriptData GetGlobalScriptData(Guid id)
        {
            GlobalScriptData data = null;
            // TryGetValue sets data to null on a miss, so an unknown Guid yields null instead of
            // throwing KeyNotFoundException.
            m_globalScriptLookup.TryGetValue(id, out data);
            return data;
        }

        public GlobalExpressionData GetGlobalExpressionData(Guid id)
        {
            GlobalExpressionData data = null;
            m_globalExpressionLookup.TryGetValue(id, out data);
            return data;
        }

        public GlobalPreferenceData GetGlobalPreference(Guid id)
        {
            GlobalPreferenceData data = null;
            m_globalPreferenceLookup.TryGetValue(id, out data);
            return data;
        }

        public IEnumerable<GlobalScriptData> GetAllGlobalScripts()
        {
            // This is a live view of the dictionary, not a snapshot; adding or clearing entries
            // while a caller enumerates it makes the enumerator throw InvalidOperationException.
            return m_globalScriptLookup.Values;
        }

        public IEnumerable<GlobalExpressionData> GetAllGlobalExpressions()
        {
            return m_globalExpressionLookup.Values;
        }

        public IEnumerable<GlobalPreferenceData> GetAllGlobalPreferences()
        {
            return m_globalPreferenceLookup.Values;
        }
    }
}
