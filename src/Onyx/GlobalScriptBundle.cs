using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;


using Game;

using OEIFormats.GlobalScripts;

namespace Onyx
{
    public class GlobalScriptBundle : IDataBundle<GlobalScriptData>,
        IDataBundle<GlobalExpressionData>, IDataBundle<GlobalPreferenceData>
    {

        private static JsonSerializer s_jsonSerializer = null;

        // Hybrid solution, use both the JSON and the C# definition

        // **** GlobalScripts ****

        /// <summary>
        /// The list of Global Scripts contained in this bundle.
        /// </summary>
        public List<GlobalScriptData> GlobalScripts { get; private set; }

        /// <summary>
        /// Mapping from Guid to Global Scripts contained in this bundle.
        /// </summary>
        private Dictionary<Guid, GlobalScriptData> m_globalScriptsLookup =
            new Dictionary<Guid, GlobalScriptData>();

        /// <summary>
        /// Since this is a bundle of data definitions, this class needs to provide a DataObjects
        /// accessor.
        /// </summary>
        List<GlobalScriptData> IDataBundle<GlobalScriptData>.DataObjects
        {
            get { return GlobalScripts; }
        }

        /// <summary>
        /// Since even "pseudo-local" lookups may not only be local, so the code which performs the
        /// lookups expects all data bundles with local lookup tables to provide it here.
        /// </summary>
        Dictionary<Guid, GlobalScriptData> IDataBundle<GlobalScriptData>.LookupTable
        {
            get { return m_globalScriptsLookup; }
        }

        // **** GlobalExpressions ****

        /// <summary>
        /// The list of Global Expressions contained in this bundle.
        /// </summary>
        public List<GlobalExpressionData> GlobalExpressions { get; private set; }

        /// <summary>
        /// Mapping from Guid to Global Expressions contained in this bundle.
        /// </summary>
        private Dictionary<Guid, GlobalExpressionData> m_globalExpressionsLookup =
            new Dictionary<Guid, GlobalExpressionData>();

        /// <summary>
        /// Since this is a bundle of data definitions, this class needs to provide a DataObjects
        /// accessor.
        /// </summary>
        List<GlobalExpressionData> IDataBundle<GlobalExpressionData>.DataObjects
        {
            get { return GlobalExpressions; }
        }

        /// <summary>
        /// Since even "pseudo-local" lookups may not only be local, so the code which performs the
        /// lookups expects all data bundles with local lookup tables to provide it here.
        /// </summary>
        Dictionary<Guid, GlobalExpressionData> IDataBundle<GlobalExpressionData>.LookupTable
        {
            get { return m_globalExpressionsLookup; }
        }

        // **** GlobalPreferences ****

        /// <summary>
        /// The list of Global Preferences contained in this bundle.
        /// </summary>
        public List<GlobalPreferenceData> GlobalPreferences { get; private set; }

        /// <summary>
        /// Mapping from Guid to Global Preferences contained in this bundle.
        /// </summary>
        private Dictionary<Guid, GlobalPreferenceData> m_globalPreferencesLookup =
            new Dictionary<Guid, GlobalPreferenceData>();

        /// <summary>
        /// Since this is a bundle of data definitions, this class needs to provide a DataObjects
        /// accessor.
        /// </summary>
        List<GlobalPreferenceData> IDataBundle<GlobalPreferenceData>.DataObjects
        {
            get { return GlobalPreferences; }
        }

        /// <summary>
        /// Since even "pseudo-local" lookups may not only be local, so the code which performs the
        /// lookups expects all data bundles with local lookup tables to provide it here.
        /// </summary>
        Dictionary<Guid, GlobalPreferenceData> IDataBundle<GlobalPreferenceData>.LookupTable
        {
            get { return m_globalPreferencesLookup; }
        }

        /// <summary>
        /// Create a new GlobalScriptBundle from the given json file.
        /// </summary>
        /// <param name="filename">The json file from which to load the bundle</param>
        /// <returns>The new GlobalScriptBundle</returns>
        public static GlobalScriptBundle LoadJson(string filename)
        {
            if (System.IO.File.Exists(filename) == true)
            {
                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(filename))
                {
                    using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                    {
                        try
                        {
                            if (s_jsonSerializer == null)
                            {
                                s_jsonSerializer = new JsonSerializer();
                                s_jsonSerializer.TypeNameHandling = TypeNameHandling.Auto;
                                s_jsonSerializer.ContractResolver = new DefaultContractResolver() 
                                    { DefaultMembersSearchFlags = System.Reflection.BindingFlags.NonPublic |
                                        System.Reflection.BindingFlags.Public |
                                        System.Reflection.BindingFlags.Instance };
                            }
                            GlobalScriptBundle loadedBundle = s_jsonSerializer.Deserialize<GlobalScriptBundle>(jsonReader);
                            IDataBundleUtilities.RebuildLookupTable<GlobalScriptData>(loadedBundle);
                            IDataBundleUtilities.RebuildLookupTable<GlobalExpressionData>(loadedBundle);
                            IDataBundleUtilities.RebuildLookupTable<GlobalPreferenceData>(loadedBundle);
                            return loadedBundle;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e); // Log the exception to the console, not the UIDebug (it wasn't the player's fault)
                            UIDebug.LogOnScreenWarning("Failed to load Global Script bundle '" +
                                filename + "'.", UIDebug.Department.None, 30.0f);
                        }
                    }
                }
            }

            return new GlobalScriptBundle(); // If non-existent file or error reading
        }
    }
}
