/*
 * Loads a global-variables bundle from a JSON file into a private array of variable sets. After
 * deserializing, the first set's loose variable list is appended into its first data object. A
 * missing file or a failed load yields a bundle holding one default set, so DataObjects still has
 * a first set to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OEIFormats.GlobalVariables;
using UnityEngine;

public class GlobalVariablesBundle
{
	/// <summary>
	/// Only the first set is exposed; the bundle must hold at least one set.
	/// </summary>
	public List<GlobalVariablesData> DataObjects
	{
		get
		{
			return this.GlobalVariablesSets[0].GlobalVariableDatas;
		}
	}

	public static GlobalVariablesBundle LoadJson(string filename)
	{
		if (File.Exists(filename))
		{
			using (StreamReader streamReader = new StreamReader(filename))
			{
				using (JsonTextReader jsonTextReader = new JsonTextReader(streamReader))
				{
					try
					{
						// Built on first use and reused afterward. Non-public instance members are
						// included so that the private GlobalVariablesSets field is filled from
						// JSON, and Auto type-name handling honors type names embedded in the
						// file.
						if (GlobalVariablesBundle.s_jsonSerializer == null)
						{
							GlobalVariablesBundle.s_jsonSerializer = new JsonSerializer();
							GlobalVariablesBundle.s_jsonSerializer.TypeNameHandling = TypeNameHandling.Auto;
							GlobalVariablesBundle.s_jsonSerializer.ContractResolver = new DefaultContractResolver
							{
								DefaultMembersSearchFlags = (BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
							};
						}
						GlobalVariablesBundle globalVariablesBundle = GlobalVariablesBundle.s_jsonSerializer.Deserialize<GlobalVariablesBundle>(jsonTextReader);
						// Requires the first set to have at least one data object, since its
						// variables are appended to index 0.
						foreach (GlobalVariablesData.GlobalVariable item in globalVariablesBundle.GlobalVariablesSets[0].GlobalVariables)
						{
							globalVariablesBundle.GlobalVariablesSets[0].GlobalVariableDatas[0].GlobalVariables.Add(item);
						}
						return globalVariablesBundle;
					}
					catch (Exception exception)
					{
						// The error is logged and also shown on screen for 30 seconds, then
						// control falls through to return an empty bundle.
						Debug.LogException(exception);
						UIDebug.LogOnScreenWarning("Failed to load Global Variables bundle " + filename + ".", UIDebug.Department.None, 30f);
					}
				}
			}
		}
		GlobalVariablesBundle emptyBundle = new GlobalVariablesBundle();
		// The default set's constructor adds one empty data object, so DataObjects returns a
		// one-item list.
		emptyBundle.GlobalVariablesSets = new GlobalVariablesBundle.GlobalVariableSet[] { new GlobalVariablesBundle.GlobalVariableSet() };
		return emptyBundle;
	}

	private GlobalVariablesBundle.GlobalVariableSet[] GlobalVariablesSets;

	private static JsonSerializer s_jsonSerializer;

	public class GlobalVariableSet
	{
		/// <summary>
		/// Starts with one empty data object so that index 0 exists for callers.
		/// </summary>
		public GlobalVariableSet()
		{
			this.GlobalVariables = new List<GlobalVariablesData.GlobalVariable>();
			this.GlobalVariableDatas = new List<GlobalVariablesData>();
			this.GlobalVariableDatas.Add(new GlobalVariablesData());
		}

		public List<GlobalVariablesData.GlobalVariable> GlobalVariables { get; set; }

		public List<GlobalVariablesData> GlobalVariableDatas { get; set; }
	}
}
