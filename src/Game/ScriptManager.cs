/*
 * Resolves script and conditional calls from flow-chart data to static methods on Conditionals,
 * Scripts and Preferences, and runs them. LoadScripts reflects those three classes once and keys
 * each marked method by the hash of its signature text, which calls carry as FunctionHash. Entry
 * points first reset or set static owner objects (flow chart, player, owner, target) and register
 * them as special character instances. Then they evaluate expressions left to right or execute
 * scripts, expanding party-wide calls into one call per active party member. Each call uses a
 * precompiled delegate when one is available, or converts its string parameters and invokes by
 * reflection, with ExceptionMode deciding whether failures rethrow, log or stay silent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using OEIFormats.FlowCharts;
using OEIFormats.Tools;
using Onyx;
using UnityEngine;
using Game.GameData;
using LogicalOperator = OEIFormats.FlowCharts.LogicalOperator;

namespace Game
{
	/// <summary>
	/// All state is static, so the owner objects set by one entry point stay in place until the
	/// next entry point clears or replaces them.
	/// </summary>
	public static class ScriptManager
	{
		/// <summary>
		/// Reflection results for one script method, computed once in LoadScripts so that each call
		/// skips repeated GetParameters and attribute lookups. A default instance, as returned by a
		/// failed dictionary lookup, has every field null, and callers test MethodInfo for null
		/// before using it.
		/// </summary>
		public struct ScriptMethodData
		{
			public readonly MethodInfo MethodInfo;

			public readonly ParameterInfo[] ParameterInfo;

			/// <summary>
			/// Holds one slot per entry of BaseScriptParamAttribute.ScriptAttributeTypes, so the
			/// index is an attribute-type slot and not a parameter position; a slot stays null when
			/// the method has no attribute of that type.
			/// </summary>
			public readonly BaseScriptParamAttribute[] ScriptParamAttributes;

			/// <summary>
			/// Collected with inherit false, while ScriptParamAttributes is filled from a lookup
			/// with inherit true, so the two sets can differ for overriding methods.
			/// </summary>
			public readonly object[] AllCustomAttributes;

			public ScriptMethodData(MethodInfo info)
			{
				MethodInfo = info;
				ParameterInfo = info.GetParameters();
				AllCustomAttributes = MethodInfo.GetCustomAttributes(inherit: false);
				// The array is sized to the list of known attribute types, so that attribute type
				// j always lands in slot j.
				ScriptParamAttributes = new BaseScriptParamAttribute[BaseScriptParamAttribute.ScriptAttributeTypes.Length];
				object[] customAttributes = info.GetCustomAttributes(typeof(BaseScriptParamAttribute), inherit: true);
				for (int i = 0; i < customAttributes.Length; i++)
				{
					for (int j = 0; j < BaseScriptParamAttribute.ScriptAttributeTypes.Length; j++)
					{
						// The match is by exact runtime type, so a subclass of a listed attribute
						// type fills no slot.
						if (customAttributes[i].GetType() == BaseScriptParamAttribute.ScriptAttributeTypes[j])
						{
							// On a duplicate, the first attribute found is kept and the later one
							// is only reported.
							if (ScriptParamAttributes[j] != null)
							{
								Debug.LogError("Script method '" + MethodInfo.Name + "' has multiple '" + BaseScriptParamAttribute.ScriptAttributeTypes[j].Name + "' attributes.");
							}
							else
							{
								ScriptParamAttributes[j] = (BaseScriptParamAttribute)customAttributes[i];
							}
						}
					}
				}
			}

			/// <summary>
			/// Conditionals are told apart from scripts by return type alone: a bool return makes a
			/// method a conditional.
			/// </summary>
			public bool IsConditional => MethodInfo.ReturnType == typeof(bool);

			/// <summary>
			/// Linear scan over every non-inherited attribute; it returns the first one assignable
			/// to T, or null when none is.
			/// </summary>
			public T GetFirstCustomAttribute<T>() where T : Attribute
			{
				object[] allCustomAttributes = AllCustomAttributes;
				foreach (object customAttribute in allCustomAttributes)
				{
					if (customAttribute is T typedAttribute)
					{
						return typedAttribute;
					}
				}
				return null;
			}
		}

		private const int ScriptDebugHistoryCapacity = 20;

		/// <summary>
		/// When true, DrawScriptHistory puts the recent-call list on screen; when false, it removes
		/// that text.
		/// </summary>
		public static bool DisplayRecentScripts = false;

		/// <summary>
		/// If true, we will use pre-compiled scripts and skip the data extraction
		/// and type conversion that is otherwise done for each script call. If false,
		/// we will reflect the method information and convert the data for every script.
		/// </summary>
		public static bool UsePrecompiledScripts = true;

		/// <summary>
		/// Allows on-demand compilation of low-frequency scripts that are not
		/// found in the pre-compiled cache.
		/// </summary>
		public static bool CompileLowFrequencyScriptsOnDemand = true;

		/// <summary>
		/// Keyed by ConvertMethodInfoToString(method).GetHashCode(), which must equal the
		/// FunctionHash stored in call data for a lookup to succeed.
		/// </summary>
		public static Dictionary<int, ScriptMethodData> ConditionalMethods = new Dictionary<int, ScriptMethodData>();

		public static Dictionary<int, ScriptMethodData> ScriptMethods = new Dictionary<int, ScriptMethodData>();

		public static Dictionary<int, ScriptMethodData> PreferenceMethods = new Dictionary<int, ScriptMethodData>();

		/// <summary>
		/// The owner fields below are the shared context read by the WithOwnerObjects methods;
		/// ClearOwnerObjects resets all seven together.
		/// </summary>
		private static FlowChart s_ownerFlowChart = null;

		private static FlowChartPlayer s_ownerFlowChartPlayer = null;

		private static GameObject s_ownerGameObject = null;

		private static GameObject s_targetGameObject = null;

		private static GameObject s_mainTargetGameObject = null;

		private static GameObject s_animalCompanionObject = null;

		private static GameObject s_animalCompanionMasterObject = null;

		/// <summary>
		/// Case-insensitive, so GUID text in upper or lower case shares one entry; it is emptied on
		/// each level unload.
		/// </summary>
		private static Dictionary<string, Guid> s_stringToGuidCache = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Entry n is an array of length n, reused by every call with n parameters.
		/// </summary>
		private static List<object[]> s_parameterBuffers = new List<object[]>();

		/// <summary>
		/// Holds the most recent executed script calls, oldest first, capped at 20 in
		/// ExecuteScriptMethod.
		/// </summary>
		private static List<ScriptCallHistoryEvent> s_scriptDebugHistory = new List<ScriptCallHistoryEvent>();

		/// <summary>
		/// While true, ExecuteScriptMethod adds nothing to the debug history.
		/// </summary>
		public static bool IsExecutingForAI = false;

		/// <summary>
		/// Triggered before and after a conditional is run once per party member, with the PartyAll
		/// or PartyAny instance being filled in.
		/// </summary>
		public static readonly OnyxEvent<SpecialCharacterInstanceID.SpecialCharacterInstance> OnBeginPartyCheck = new OnyxEvent<SpecialCharacterInstanceID.SpecialCharacterInstance>();

		public static readonly OnyxEvent<SpecialCharacterInstanceID.SpecialCharacterInstance> OnEndPartyCheck = new OnyxEvent<SpecialCharacterInstanceID.SpecialCharacterInstance>();

		/// <summary>
		/// Reused by ConvertMethodInfoToString, which clears it at the start of every call.
		/// </summary>
		private static StringBuilder s_tempStringBuilder = new StringBuilder();

		private static readonly Type GuidType = typeof(Guid);

		private static readonly Type IntType = typeof(int);

		private static readonly Type FloatType = typeof(float);

		private static readonly Type BoolType = typeof(bool);

		/// <summary>
		/// Per enum type, maps parameter text to its parsed value; GetParameters and
		/// DoesConditionalHaveLessThanOperator share it, and only successful parses are stored.
		/// </summary>
		private static Dictionary<Type, Dictionary<string, object>> s_cachedEnumParsedValues = new Dictionary<Type, Dictionary<string, object>>();

		public static FlowChart OwnerFlowChart => s_ownerFlowChart;

		public static FlowChartPlayer OwnerFlowChartPlayer => s_ownerFlowChartPlayer;

		/// <summary>
		/// Runs on first use of the class, so the method tables are filled before any lookup, and
		/// hooks level unload to drop per-level caches.
		/// </summary>
		static ScriptManager()
		{
			LoadScripts();
			GameState.OnLevelUnload += new Action<Game.GameData.MapGameData>(OnLevelUnload);
		}

		/// <summary>
		/// The next map is not used; the handler only clears the GUID text cache and the
		/// low-frequency compiled caches, which later calls rebuild on demand.
		/// </summary>
		private static void OnLevelUnload(Game.GameData.MapGameData nextMap)
		{
			s_stringToGuidCache.Clear();
			CompiledScriptCache.ClearLowFrequencyCaches();
		}

		/// <summary>
		/// Only attributes declared directly on the method count, because inherit is false.
		/// </summary>
		public static bool IsScriptMethod(MethodInfo methodInfo)
		{
			return methodInfo.GetCustomAttributes(typeof(ScriptAttribute), inherit: false).Length > 0;
		}

		public static bool IsConditionalMethod(MethodInfo methodInfo)
		{
			return methodInfo.GetCustomAttributes(typeof(ConditionalScriptAttribute), inherit: false).Length > 0;
		}

		/// <summary>
		/// Returns at once if any table already has entries, so repeated calls do not add
		/// duplicates. Dictionary.Add throws if two methods produce the same hash key, for example
		/// two methods with identical signature text.
		/// </summary>
		public static void LoadScripts()
		{
			if (ConditionalMethods.Count != 0 || ScriptMethods.Count != 0 || PreferenceMethods.Count != 0)
			{
				return;
			}
			MethodInfo[] methods = typeof(Conditionals).GetMethods();
			MethodInfo[] scriptsMethods = typeof(Scripts).GetMethods();
			MethodInfo[] preferencesMethods = typeof(Preferences).GetMethods();
			foreach (MethodInfo methodInfo in methods)
			{
				if (IsConditionalMethod(methodInfo))
				{
					// Conditionals are picked by ConditionalScriptAttribute, while the Scripts and
					// Preferences loops below look for ScriptAttribute.
					ConditionalMethods.Add(ConvertMethodInfoToString(methodInfo).GetHashCode(), new ScriptMethodData(methodInfo));
				}
			}
			foreach (MethodInfo scriptMethodInfo in scriptsMethods)
			{
				if (IsScriptMethod(scriptMethodInfo))
				{
					ScriptMethods.Add(ConvertMethodInfoToString(scriptMethodInfo).GetHashCode(), new ScriptMethodData(scriptMethodInfo));
				}
			}
			foreach (MethodInfo preferenceMethodInfo in preferencesMethods)
			{
				if (IsScriptMethod(preferenceMethodInfo))
				{
					PreferenceMethods.Add(ConvertMethodInfoToString(preferenceMethodInfo).GetHashCode(), new ScriptMethodData(preferenceMethodInfo));
				}
			}
		}

		/// <summary>
		/// Builds the signature text that method lookups are keyed on, using short type names. For
		/// example, a method returning bool named Check with a Guid and an int parameter yields
		/// "Boolean Check(Guid, Int32)". Because the string builder is shared, the text is copied
		/// out by ToString before returning.
		/// </summary>
		public static string ConvertMethodInfoToString(MethodInfo methodInfo)
		{
			if (methodInfo == null)
			{
				throw new ArgumentNullException("methodInfo");
			}
			// Clears any text left over from the previous call.
			s_tempStringBuilder.Remove(0, s_tempStringBuilder.Length);
			s_tempStringBuilder.Append(methodInfo.ReturnType.Name);
			s_tempStringBuilder.Append(' ');
			s_tempStringBuilder.Append(methodInfo.Name);
			s_tempStringBuilder.Append('(');
			ParameterInfo[] parameters = methodInfo.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
			{
				// A separator goes before every parameter except the first, so a method with no
				// parameters ends in "()".
				if (i != 0)
				{
					s_tempStringBuilder.Append(", ");
				}
				s_tempStringBuilder.Append(parameters[i].ParameterType.Name);
			}
			s_tempStringBuilder.Append(')');
			return s_tempStringBuilder.ToString();
		}

		/// <summary>
		/// Grows the pool so index paramCount exists, then nulls the chosen array. For paramCount 2
		/// on an empty pool, it adds arrays of length 0, 1 and 2 and returns the last. The array is
		/// shared, so it is overwritten by the next call with the same count, and callers must not
		/// keep it.
		/// </summary>
		private static object[] GetParameterBuffer(int paramCount)
		{
			while (s_parameterBuffers.Count <= paramCount)
			{
				s_parameterBuffers.Add(new object[s_parameterBuffers.Count]);
			}
			object[] buffer = s_parameterBuffers[paramCount];
			for (int i = 0; i < buffer.Length; i++)
			{
				buffer[i] = null;
			}
			return buffer;
		}

		/// <summary>
		/// A missing hash gives a default ScriptMethodData whose MethodInfo is null, and no error
		/// is raised.
		/// </summary>
		public static ScriptMethodData GetConditionalMethodData(ScriptCallData call)
		{
			if (call is null)
			{
				throw new ArgumentNullException("call");
			}
			ConditionalMethods.TryGetValue(call.FunctionHash, out var value);
			return value;
		}

		public static ScriptMethodData GetMethodData(ConditionalCall conditionalCall)
		{
			if (conditionalCall is null)
			{
				throw new ArgumentNullException("conditionalCall");
			}
			return GetConditionalMethodData(conditionalCall.Data);
		}

		public static ScriptMethodData GetScriptMethodData(ScriptCallData call)
		{
			if (call is null)
			{
				throw new ArgumentNullException("call");
			}
			ScriptMethods.TryGetValue(call.FunctionHash, out var value);
			return value;
		}

		public static ScriptMethodData GetMethodData(ScriptCall scriptCall)
		{
			if (scriptCall is null)
			{
				throw new ArgumentNullException("scriptCall");
			}
			return GetScriptMethodData(scriptCall.Data);
		}

		/// <summary>
		/// The name is hashed as given, so it matches only when it equals the full signature text
		/// from ConvertMethodInfoToString, such as "Void Name(Guid)", and not the bare method name.
		/// A miss returns null; a null name throws from the GetHashCode call.
		/// </summary>
		public static MethodInfo GetScriptMethodInfo(string scriptName)
		{
			ScriptMethods.TryGetValue(scriptName.GetHashCode(), out var value);
			return value.MethodInfo;
		}

		public static ScriptMethodData GetPreferenceMethodData(ScriptCall scriptCall)
		{
			if (scriptCall is null)
			{
				throw new ArgumentNullException("scriptCall");
			}
			PreferenceMethods.TryGetValue(scriptCall.Data.FunctionHash, out var value);
			return value;
		}

		public static ScriptMethodData GetPreferenceMethodData(ScriptCallData call)
		{
			if (call is null)
			{
				throw new ArgumentNullException("call");
			}
			PreferenceMethods.TryGetValue(call.FunctionHash, out var value);
			return value;
		}

		/// <summary>
		/// Scripts are searched first, and preferences are searched only when no script has that
		/// hash.
		/// </summary>
		public static ScriptMethodData GetScriptOrPreferenceMethodData(ScriptCallData call)
		{
			if (call is null)
			{
				throw new ArgumentNullException("call");
			}
			if (!ScriptMethods.TryGetValue(call.FunctionHash, out var value))
			{
				PreferenceMethods.TryGetValue(call.FunctionHash, out value);
			}
			return value;
		}

		public static MethodInfo GetMethodInfo(ConditionalCall conditionalCall)
		{
			return GetMethodData(conditionalCall).MethodInfo;
		}

		public static MethodInfo GetMethodInfo(ScriptCall scriptCall)
		{
			return GetMethodData(scriptCall).MethodInfo;
		}

		private static MethodInfo GetPreferenceMethodInfo(ScriptCall scriptCall)
		{
			return GetPreferenceMethodData(scriptCall).MethodInfo;
		}

		/// <summary>
		/// Parsing text into a Guid happens once per distinct string per level. Text that fails to
		/// parse is cached as Guid.Empty, so a bad value quietly becomes the empty GUID instead of
		/// raising an error. A null string throws from the dictionary lookup.
		/// </summary>
		public static Guid StringToGuid(string guidString)
		{
			if (!s_stringToGuidCache.TryGetValue(guidString, out var value))
			{
				try
				{
					value = new Guid(guidString);
				}
				catch
				{
					value = Guid.Empty;
				}
				s_stringToGuidCache[guidString] = value;
			}
			return value;
		}

		public static int GetIndexOfParameterByDisplayName(ScriptCall call, string paramName)
		{
			return GetIndexOfParameterByDisplayName(GetMethodData(call), paramName);
		}

		/// <summary>
		/// Resolves the name to a position by the method's real parameter names, and returns null
		/// when the name is not found instead of throwing.
		/// </summary>
		public static object GetParameterValue(ScriptCall call, string paramName)
		{
			int indexOfParameter = GetIndexOfParameter(GetMethodData(call), paramName);
			return (indexOfParameter >= 0) ? GetParameterValue(call, indexOfParameter) : null;
		}

		public static object GetParameterValue(ScriptCall call, int paramIndex)
		{
			return GetParameterValue(GetMethodData(call), call.Data, paramIndex);
		}

		public static object GetParameterValueRaw(ScriptCall call, string paramName)
		{
			int indexOfParameter = GetIndexOfParameter(GetMethodData(call), paramName);
			return (indexOfParameter >= 0) ? GetParameterValueRaw(call, indexOfParameter) : null;
		}

		public static object GetParameterValueRaw(ScriptCall call, int paramIndex)
		{
			return GetParameterValueRaw(GetMethodData(call), call.Data, paramIndex);
		}

		public static int GetIndexOfParameter(ConditionalCall call, string paramName)
		{
			return GetIndexOfParameter(GetMethodData(call), paramName);
		}

		public static object GetParameterValue(ConditionalCall call, string paramName)
		{
			int indexOfParameter = GetIndexOfParameter(GetMethodData(call), paramName);
			return (indexOfParameter >= 0) ? GetParameterValue(call, indexOfParameter) : null;
		}

		public static object GetParameterValue(ConditionalCall call, int paramIndex)
		{
			return GetParameterValue(GetMethodData(call), call.Data, paramIndex);
		}

		public static object GetParameterValueRaw(ConditionalCall call, string paramName)
		{
			int indexOfParameter = GetIndexOfParameter(GetMethodData(call), paramName);
			return (indexOfParameter >= 0) ? GetParameterValueRaw(call, indexOfParameter) : null;
		}

		public static object GetParameterValueRaw(ConditionalCall call, int paramIndex)
		{
			return GetParameterValueRaw(GetMethodData(call), call.Data, paramIndex);
		}

		/// <summary>
		/// Matches the display names of the script-parameter attributes and returns the
		/// attribute-type slot of the match, which is an index into ScriptParamAttributes and not
		/// necessarily a parameter position; it returns -1 if none match.
		/// </summary>
		public static int GetIndexOfParameterByDisplayName(ScriptMethodData methodData, string paramName)
		{
			for (int i = 0; i < methodData.ScriptParamAttributes.Length; i++)
			{
				BaseScriptParamAttribute baseScriptParamAttribute = methodData.ScriptParamAttributes[i];
				if (baseScriptParamAttribute != null && StringUtility.EqualOrdinal(baseScriptParamAttribute.DisplayName, paramName))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Compares parameter names ordinally, so case must match exactly; it returns -1 when no
		/// parameter has the name.
		/// </summary>
		public static int GetIndexOfParameter(ScriptMethodData data, string paramName)
		{
			for (int i = 0; i < data.ParameterInfo.Length; i++)
			{
				if (StringUtility.EqualOrdinal(data.ParameterInfo[i].Name, paramName))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A Guid value that resolves through ResourceManager to a non-empty game data object is
		/// replaced by that object; any other value, including an unresolved Guid, comes back as
		/// the converted raw value.
		/// </summary>
		public static object GetParameterValue(ScriptMethodData methodData, ScriptCallData callData, int paramIndex)
		{
			object parameterValueRaw = GetParameterValueRaw(methodData, callData, paramIndex);
			if (parameterValueRaw is Guid)
			{
				GameDataObject gameDataObject = ResourceManager.GetGameDataObject((Guid)parameterValueRaw);
				if (!DataObject.IsNullOrEmpty(gameDataObject))
				{
					return gameDataObject;
				}
			}
			return parameterValueRaw;
		}

		/// <summary>
		/// Converts the stored parameter string with the TypeConverter for the parameter's declared
		/// type, using invariant culture, so decimals use '.' whatever the machine locale is. An
		/// index outside the method's parameters throws ArgumentOutOfRangeException.
		/// </summary>
		public static object GetParameterValueRaw(ScriptMethodData methodData, ScriptCallData callData, int paramIndex)
		{
			if (paramIndex < 0 || paramIndex >= methodData.ParameterInfo.Length)
			{
				throw new ArgumentOutOfRangeException("paramIndex", paramIndex, string.Empty);
			}
			TypeConverter converter = TypeDescriptor.GetConverter(methodData.ParameterInfo[paramIndex].ParameterType);
			return converter.ConvertFromString(null, CultureInfo.InvariantCulture, callData.Parameters[paramIndex]);
		}

		public static void DrawScriptHistory()
		{
			if (DisplayRecentScripts)
			{
				// Shows one history entry per line, oldest first, pinned near the top-left corner
				// under a fixed label that the else branch uses to remove it.
				UIDebug.Instance.SetText("Script History Debug", TextUtils.FuncJoin((ScriptCallHistoryEvent s) => s.ToString(), s_scriptDebugHistory, "\n"), Color.cyan);
				UIDebug.Instance.SetTextPosition("Script History Debug", 0.05f, 0.95f, Game.UI.IUIWidgetPivot.TopLeft);
			}
			else
			{
				UIDebug.Instance.RemoveText("Script History Debug");
			}
		}

		private static void ClearOwnerObjects()
		{
			s_ownerFlowChart = null;
			s_ownerFlowChartPlayer = null;
			s_ownerGameObject = null;
			s_targetGameObject = null;
			s_mainTargetGameObject = null;
			s_animalCompanionObject = null;
			s_animalCompanionMasterObject = null;
		}

		/// <summary>
		/// A flow-chart player, when set, takes precedence over a plain owner object; the result is
		/// only used as the context object for log messages.
		/// </summary>
		private static UnityEngine.Object GetOwnerGameObject()
		{
			if (s_ownerFlowChartPlayer != null)
			{
				return s_ownerFlowChartPlayer.OwnerObject;
			}
			if (s_ownerGameObject != null)
			{
				return s_ownerGameObject;
			}
			return null;
		}

		/// <summary>
		/// Clears every earlier owner, target and flow chart, then registers the single object as
		/// both Owner and This.
		/// </summary>
		public static void SetOwnerObjects(GameObject owner)
		{
			ClearOwnerObjects();
			s_ownerGameObject = owner;
			SpecialCharacterInstanceID.Add(s_ownerGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Owner);
			SpecialCharacterInstanceID.Add(s_ownerGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.This);
		}

		/// <summary>
		/// The player's OwnerObject becomes Owner and This only when both flow chart and player are
		/// non-null. In a Conversation with a current node, Speaker is the node's speaker when it
		/// has a speaker GUID and the player's owner otherwise. Listener is registered only when
		/// the node's listener GUID is not empty.
		/// </summary>
		public static void SetOwnerObjects(FlowChart flowChart, FlowChartPlayer flowChartPlayer)
		{
			ClearOwnerObjects();
			s_ownerFlowChart = flowChart;
			s_ownerFlowChartPlayer = flowChartPlayer;
			if (s_ownerFlowChart != null && s_ownerFlowChartPlayer != null)
			{
				FlowChartNode currentNode = s_ownerFlowChartPlayer.GetCurrentNode();
				Conversation conversation = s_ownerFlowChart as Conversation;
				if (currentNode != null && conversation != null)
				{
					if (currentNode.GetSpeakerGuid() != Guid.Empty)
					{
						SpecialCharacterInstanceID.Add(conversation.GetSpeaker(currentNode), SpecialCharacterInstanceID.SpecialCharacterInstance.Speaker);
					}
					else
					{
						SpecialCharacterInstanceID.Add(s_ownerFlowChartPlayer.OwnerObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Speaker);
					}
					if (currentNode.GetListenerGuid() != Guid.Empty)
					{
						SpecialCharacterInstanceID.Add(currentNode.GetListenerGuid(), SpecialCharacterInstanceID.SpecialCharacterInstance.Listener);
					}
				}
				SpecialCharacterInstanceID.Add(s_ownerFlowChartPlayer.OwnerObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Owner);
				SpecialCharacterInstanceID.Add(s_ownerFlowChartPlayer.OwnerObject, SpecialCharacterInstanceID.SpecialCharacterInstance.This);
			}
		}

		/// <summary>
		/// The target and main target are registered even when null, as in the overloads that pass
		/// null for the main target.
		/// </summary>
		private static void SetOwnerAndTargetObjects(GameObject owner, GameObject target, GameObject mainTarget)
		{
			ClearOwnerObjects();
			s_ownerGameObject = owner;
			s_targetGameObject = target;
			s_mainTargetGameObject = mainTarget;
			SpecialCharacterInstanceID.Add(s_ownerGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Owner);
			SpecialCharacterInstanceID.Add(s_ownerGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.This);
			SpecialCharacterInstanceID.Add(s_targetGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Target);
			SpecialCharacterInstanceID.Add(s_mainTargetGameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.MainTarget);
		}

		/// <summary>
		/// Stores the targeting inputs in the Preferences statics without clearing them afterwards;
		/// unlike EvaluateTargetingPreference, the caller owns their reset.
		/// </summary>
		public static void SetupTargetingObjects(List<Faction> potentialTargets, Game.GameData.AIActionComponent actionComponent)
		{
			Preferences.ActionComponent = actionComponent;
			Preferences.PotentialTargets = potentialTargets;
		}

		public static void RecordExpressionForDebugger(ConditionalExpression expression, FlowChart flowChart, FlowChartPlayer player, List<ConditionStatus> statuses)
		{
			SetOwnerObjects(flowChart, player);
			RecordExpressionForDebugger(expression, statuses, string.Empty);
		}

		public static void RecordExpressionForDebugger(ConditionalExpression expression, FlowChart flowChart, FlowChartPlayer player, List<ConditionStatus> statuses, string scriptFunctionName)
		{
			SetOwnerObjects(flowChart, player);
			RecordExpressionForDebugger(expression, statuses, scriptFunctionName);
		}

		public static void RecordExpressionForDebugger(ConditionalExpression expression, FlowChart flowChart, GameObject gameObject, List<ConditionStatus> statuses)
		{
			s_ownerFlowChart = flowChart;
			SetOwnerObjects(gameObject);
			RecordExpressionForDebugger(expression, statuses, string.Empty);
		}

		public static void RecordExpressionForDebugger(ConditionalExpression expression, FlowChart flowChart, GameObject gameObject, GameObject target, List<ConditionStatus> statuses)
		{
			s_ownerFlowChart = flowChart;
			SetOwnerAndTargetObjects(gameObject, target, null);
			RecordExpressionForDebugger(expression, statuses, string.Empty);
		}

		/// <summary>
		/// Records every ConditionalCall in the tree with its own result, including any Not.
		/// Operators are not applied and nothing is skipped, so each call is evaluated even where a
		/// normal evaluation would stop early. Nested expressions add their calls to the same flat
		/// list, in order, with Ignore mode so that failures log nothing.
		/// </summary>
		private static void RecordExpressionForDebugger(ConditionalExpression expression, List<ConditionStatus> statuses, string scriptFunctionName)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return;
			}
			for (int i = 0; i < expression.Components.Count; i++)
			{
				ExpressionComponent expressionComponent = expression.Components[i];
				if (expressionComponent is ConditionalCall)
				{
					ConditionalCall conditionalCall = expressionComponent as ConditionalCall;
					bool isMet = EvaluateConditionalWithOwnerObjects(conditionalCall, ExceptionMode.Ignore);
					ConditionStatus conditionStatus = new ConditionStatus(conditionalCall, isMet);
					// A non-empty function name marks each recorded status as belonging to a
					// script's conditional, tagged with that name.
					if (!string.IsNullOrEmpty(scriptFunctionName))
					{
						conditionStatus.IsScriptConditional = true;
						conditionStatus.ScriptFunctionName = scriptFunctionName;
					}
					statuses.Add(conditionStatus);
				}
				else if (expressionComponent is ConditionalExpression)
				{
					RecordExpressionForDebugger((ConditionalExpression)expressionComponent, statuses, scriptFunctionName);
				}
			}
		}

		/// <summary>
		/// The character is exposed to conditionals only for this evaluation; the finally block
		/// resets it to null even when evaluation throws.
		/// </summary>
		public static bool EvaluateExpressionForProgressionTable(ConditionalExpression expression, CharacterStats.CoreData character)
		{
			Conditionals.ProgressionTableThis = character;
			try
			{
				return EvaluateExpression(expression);
			}
			finally
			{
				Conditionals.ProgressionTableThis = null;
			}
		}

		public static bool EvaluateExpression(ConditionalExpression expression)
		{
			return EvaluateExpression(expression, ExceptionMode.Catch);
		}

		/// <summary>
		/// An empty or missing expression counts as true and returns before the owner objects are
		/// cleared, so in that case the earlier owner state is left as it was.
		/// </summary>
		public static bool EvaluateExpression(ConditionalExpression expression, ExceptionMode exceptionMode)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return true;
			}
			ClearOwnerObjects();
			return EvaluateExpressionWithOwnerObjects(expression, exceptionMode);
		}

		public static bool EvaluateExpression(ConditionalExpression expression, FlowChart flowChart, FlowChartPlayer player, ExceptionMode exceptionMode)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return true;
			}
			SetOwnerObjects(flowChart, player);
			return EvaluateExpressionWithOwnerObjects(expression, exceptionMode);
		}

		public static bool EvaluateExpression(ConditionalExpression expression, GameObject gameObject)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return true;
			}
			SetOwnerObjects(gameObject);
			return EvaluateExpressionWithOwnerObjects(expression, ExceptionMode.Catch);
		}

		public static bool EvaluateExpression(ConditionalExpression expression, GameObject attacker, GameObject target)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return true;
			}
			SetOwnerAndTargetObjects(attacker, target, null);
			return EvaluateExpressionWithOwnerObjects(expression, ExceptionMode.Catch);
		}

		/// <summary>
		/// The first object becomes Owner and This, and the other two become Target and MainTarget,
		/// before evaluation with the caller's exception mode.
		/// </summary>
		public static bool EvaluateExpression(ConditionalExpression expression, GameObject attacker, GameObject target, GameObject mainTarget, ExceptionMode exceptionMode)
		{
			if (expression == null || expression.Components == null || expression.Components.Count <= 0)
			{
				return true;
			}
			SetOwnerAndTargetObjects(attacker, target, mainTarget);
			return EvaluateExpressionWithOwnerObjects(expression, exceptionMode);
		}

		/// <summary>
		/// The call is made with every owner object cleared, so conditionals that need an owner or
		/// target see null.
		/// </summary>
		public static bool EvaluateConditional(ConditionalCall conditional, ExceptionMode exceptionMode)
		{
			ClearOwnerObjects();
			return EvaluateConditionalWithOwnerObjects(conditional, exceptionMode);
		}

		public static bool EvaluateConditional(ConditionalCall conditional, FlowChart flowChart, FlowChartPlayer player)
		{
			SetOwnerObjects(flowChart, player);
			return EvaluateConditionalWithOwnerObjects(conditional, ExceptionMode.Catch);
		}

		public static bool EvaluateConditional(ConditionalCall conditional, GameObject owner, ExceptionMode exceptionMode)
		{
			SetOwnerObjects(owner);
			return EvaluateConditionalWithOwnerObjects(conditional, exceptionMode);
		}

		public static bool EvaluateConditional(ConditionalCall conditional, GameObject attacker, GameObject target)
		{
			SetOwnerAndTargetObjects(attacker, target, null);
			return EvaluateConditionalWithOwnerObjects(conditional, ExceptionMode.Catch);
		}

		public static void ExecuteScript(ScriptCall scriptCall, ExceptionMode exceptionMode)
		{
			ClearOwnerObjects();
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: false, exceptionMode);
		}

		public static void ExecuteScripts(IList<ScriptCall> scriptCalls)
		{
			ClearOwnerObjects();
			ExecuteScriptsWithOwnerObjects(scriptCalls, ExceptionMode.Catch);
		}

		public static void ExecuteScript(ScriptCall scriptCall, FlowChart flowChart, FlowChartPlayer player, ExceptionMode exceptionMode = ExceptionMode.Catch)
		{
			SetOwnerObjects(flowChart, player);
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: false, exceptionMode);
		}

		public static void ExecuteScript(ScriptCall scriptCall, GameObject gameObject, ExceptionMode exceptionMode)
		{
			SetOwnerObjects(gameObject);
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: false, exceptionMode);
		}

		public static void ExecuteScripts(IList<ScriptCall> scriptCalls, GameObject gameObject)
		{
			SetOwnerObjects(gameObject);
			ExecuteScriptsWithOwnerObjects(scriptCalls, ExceptionMode.Catch);
		}

		/// <summary>
		/// The acting object must be non-null because GetComponent is called on it. The four
		/// Preferences statics are set only for this call and nulled afterwards; the reset is
		/// skipped if the script throws, which can only happen when a ScriptException escapes.
		/// </summary>
		public static void EvaluateTargetingPreference(List<Faction> potentialTargets, List<Faction> preferredTargetsContainer, GameObject attacker, Game.GameData.AIActionComponent actionComponent, ScriptCall scriptCall)
		{
			SetOwnerObjects(attacker);
			Preferences.AttackingAIController = attacker.GetComponent<AIController>();
			Preferences.ActionComponent = actionComponent;
			Preferences.PotentialTargets = potentialTargets;
			Preferences.PreferredTargetsContainer = preferredTargetsContainer;
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: true, ExceptionMode.Catch);
			Preferences.AttackingAIController = null;
			Preferences.ActionComponent = null;
			Preferences.PotentialTargets = null;
			Preferences.PreferredTargetsContainer = null;
		}

		/// <summary>
		/// No owner reset and no Preferences setup: the script sees whatever state the previous
		/// entry point left.
		/// </summary>
		public static void EvaluateGlobalTargetingPreference(ScriptCall scriptCall)
		{
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: true, ExceptionMode.Catch);
		}

		public static bool EvaluateExpressionComponentForProgressionTable(ExpressionComponent component, CharacterStats.CoreData character)
		{
			Conditionals.ProgressionTableThis = character;
			try
			{
				return EvaluateComponentExpression(component);
			}
			finally
			{
				Conditionals.ProgressionTableThis = null;
			}
		}

		/// <summary>
		/// Reads the current owner objects and uses Ignore mode, so failures return false without
		/// logging; a component of any other kind counts as true.
		/// </summary>
		public static bool EvaluateComponentExpression(ExpressionComponent component)
		{
			if (component is ConditionalCall)
			{
				ConditionalCall conditional = (ConditionalCall)component;
				return EvaluateConditionalWithOwnerObjects(conditional, ExceptionMode.Ignore);
			}
			if (component is ConditionalExpression)
			{
				ConditionalExpression expression = (ConditionalExpression)component;
				return EvaluateExpressionWithOwnerObjects(expression, ExceptionMode.Ignore);
			}
			return true;
		}

		/// <summary>
		/// A component of neither kind leaves both ref values untouched, so the caller's true and
		/// Or defaults apply.
		/// </summary>
		private static void EvaluateComponentExpression(ExpressionComponent component, ExceptionMode exceptionMode, ref bool result, ref LogicalOperator nextOperator)
		{
			if (component is ConditionalCall)
			{
				ConditionalCall conditionalCall = (ConditionalCall)component;
				result = EvaluateConditionalWithOwnerObjects(conditionalCall, exceptionMode);
				nextOperator = conditionalCall.Operator;
			}
			else if (component is ConditionalExpression)
			{
				ConditionalExpression conditionalExpression = (ConditionalExpression)component;
				result = EvaluateExpressionWithOwnerObjects(conditionalExpression, exceptionMode);
				nextOperator = conditionalExpression.Operator;
			}
		}

		/// <summary>
		/// Components are read left to right with no operator precedence. Each component's Operator
		/// joins it to the next one, and the last component's own Operator is ignored. A false
		/// result before And returns false at once, and a true result before Or returns true at
		/// once, so later components never run. For A And B Or C with A true, B false and C true: A
		/// passes the And, B does not end the Or, and the last step returns C || B, which is true.
		/// </summary>
		private static bool EvaluateExpressionWithOwnerObjects(ConditionalExpression expression, ExceptionMode exceptionMode)
		{
			if (expression == null)
			{
				return true;
			}
			List<ExpressionComponent> components = expression.Components;
			if (components == null)
			{
				return true;
			}
			int count = components.Count;
			if (count <= 0)
			{
				return true;
			}
			// Starting with Or and false means a single-component expression returns exactly that
			// component's result.
			LogicalOperator logicalOperator = LogicalOperator.Or;
			bool lastResult = false;
			for (int i = 0; i < count; i++)
			{
				ExpressionComponent expressionComponent = components[i];
				bool componentResult = true;
				LogicalOperator nextOperator = LogicalOperator.Or;
				EvaluateComponentExpression(expressionComponent, exceptionMode, ref componentResult, ref nextOperator);
				// At the last component the operator carried from the previous step decides: after
				// And, earlier components all passed, so the last one decides alone; after Or, it
				// is ORed with the previous result.
				if (i == count - 1)
				{
					if (logicalOperator == LogicalOperator.And)
					{
						return componentResult;
					}
					if (logicalOperator == LogicalOperator.Or)
					{
						return componentResult || lastResult;
					}
				}
				else
				{
					if (nextOperator == LogicalOperator.And)
					{
						if (!componentResult)
						{
							return false;
						}
					}
					else if (nextOperator == LogicalOperator.Or && componentResult)
					{
						return true;
					}
				}
				lastResult = componentResult;
				logicalOperator = nextOperator;
			}
			// Only reached when the operator carried to the last step is neither And nor Or.
			return false;
		}

		/// <summary>
		/// Scans the Guid parameters for the first that matches one of four fixed GUID strings. The
		/// first two make this a party check: PartyAll requires every active primary party member
		/// to pass, and PartyAny requires at least one to pass. The other two look up the owner's
		/// animal companion or its summoner and register it before the call. Not is applied last,
		/// after any party combination.
		/// </summary>
		private static bool EvaluateConditionalWithOwnerObjects(ConditionalCall conditional, ExceptionMode exceptionMode)
		{
			bool isPartyCheck = false;
			SpecialCharacterInstanceID.SpecialCharacterInstance specialCharacterInstance = SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid;
			bool isPartyAny = false;
			ScriptMethodData methodData = GetMethodData(conditional);
			MethodInfo methodInfo = methodData.MethodInfo;
			// An unknown conditional hash evaluates to false before any special-instance setup or
			// Not is applied.
			if (methodInfo == null)
			{
				return false;
			}
			ParameterInfo[] parameterInfo = methodData.ParameterInfo;
			for (int i = 0; i < parameterInfo.Length; i++)
			{
				ParameterInfo parameter = parameterInfo[i];
				if (!(parameter.ParameterType == GuidType))
				{
					continue;
				}
				// Compared as raw text, case-insensitively, rather than through StringToGuid.
				string parameterText = conditional.Data.Parameters[i];
				if (parameterText.Equals("b1a7ea77-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase))
				{
					isPartyCheck = true;
					specialCharacterInstance = SpecialCharacterInstanceID.SpecialCharacterInstance.PartyAll;
					break;
				}
				if (parameterText.Equals("b1a7ea1e-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase))
				{
					isPartyCheck = true;
					specialCharacterInstance = SpecialCharacterInstanceID.SpecialCharacterInstance.PartyAny;
					isPartyAny = true;
					break;
				}
				if (parameterText.Equals("2b850000-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase))
				{
					s_animalCompanionObject = GameUtilities.FindAnimalCompanion(s_ownerGameObject);
					SpecialCharacterInstanceID.Add(s_animalCompanionObject, SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanion);
					break;
				}
				if (parameterText.Equals("2b850001-0000-0000-0000-000000000000", StringComparison.OrdinalIgnoreCase))
				{
					s_animalCompanionMasterObject = SummonedCharacter.FindSummoner(s_ownerGameObject);
					SpecialCharacterInstanceID.Add(s_animalCompanionMasterObject, SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanionMaster);
					break;
				}
			}
			// The starting value is the identity for the combine: true for AND under PartyAll and
			// false for OR under PartyAny. With no active members, PartyAll is therefore true and
			// PartyAny false, before Not.
			bool conditionResult = !isPartyAny;
			if (isPartyCheck)
			{
				OnBeginPartyCheck.Trigger(specialCharacterInstance);
				List<PartyMember> activePrimaryPartyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
				for (int j = 0; j < activePrimaryPartyMembers.Count; j++)
				{
					if (activePrimaryPartyMembers[j] != null)
					{
						// Rebinding the party instance to each member before the call lets the
						// conditional's party parameter resolve to that member. Every member runs,
						// even after the result is already settled.
						SpecialCharacterInstanceID.Add(activePrimaryPartyMembers[j].gameObject, specialCharacterInstance);
						bool memberResult = ExecuteConditionalMethod(conditional, exceptionMode);
						if (isPartyAny)
						{
							conditionResult = conditionResult || memberResult;
						}
						else
						{
							conditionResult = conditionResult && memberResult;
						}
					}
				}
				OnEndPartyCheck.Trigger(specialCharacterInstance);
			}
			else
			{
				conditionResult = ExecuteConditionalMethod(conditional, exceptionMode);
			}
			// Runs on both paths, so the instance is also removed when no party check happened and
			// it is still Invalid.
			SpecialCharacterInstanceID.Remove(specialCharacterInstance);
			if (conditional.Not)
			{
				return !conditionResult;
			}
			return conditionResult;
		}

		/// <summary>
		/// Prefers a compiled delegate. A cache miss compiles one on demand when that is allowed,
		/// and a compile error returns false. Once a delegate exists, a failure inside it returns
		/// false without trying reflection. Without a delegate, the reflection path builds typed
		/// arguments and invokes the method, and any failure also gives false.
		/// </summary>
		private static bool ExecuteConditionalMethod(ConditionalCall conditional, ExceptionMode exceptionMode)
		{
			ScriptCallHistoryEvent scriptCallHistoryEvent = new ScriptCallHistoryEvent(conditional);
			try
			{
				if (UsePrecompiledScripts)
				{
					if (!CompiledScriptCache.TryGetCompiledConditional(conditional.Data, out var fn) && CompileLowFrequencyScriptsOnDemand)
					{
						try
						{
							fn = CompiledScriptCache.CompileAndCacheLowFrequencyConditionalCall(conditional.Data);
						}
						catch (Exception exception)
						{
							Debug.LogError("Failed to compile conditional '" + conditional.Data.FullName + "'. See the following exception.");
							Debug.LogException(exception);
							return false;
						}
					}
					if (fn != null)
					{
						try
						{
							return fn();
						}
						catch (Exception ex)
						{
							// Rethrow wraps the error in ScriptException, Catch logs it on screen
							// for Design, and any other mode only records the error text.
							if (exceptionMode == ExceptionMode.Rethrow)
							{
								throw new ScriptException(ex);
							}
							if (exceptionMode == ExceptionMode.Catch)
							{
								UIDebug.LogOnScreenWarning("Failed to execute compiled conditional " + conditional.Data.FullName + ". See the following exception.", GetOwnerGameObject(), UIDebug.Department.Design, 10f);
								UIDebug.LogOnScreenException(ex, GetOwnerGameObject(), UIDebug.Department.Design, 10f);
							}
							scriptCallHistoryEvent.Error = "Uncaught exception, see log";
						}
						return false;
					}
				}
				ScriptMethodData methodData = GetMethodData(conditional);
				MethodInfo methodInfo = methodData.MethodInfo;
				if (methodInfo == null)
				{
					Debug.LogWarning("Failed to find conditional " + conditional.Data.FullName + ".");
					scriptCallHistoryEvent.Error = "Failed to find conditional";
					return false;
				}
				// A null array means conversion failed; GetParameters has already logged or thrown
				// according to the mode.
				object[] parameters = GetParameters(methodData, conditional.Data, exceptionMode, out var error);
				if (parameters == null)
				{
					scriptCallHistoryEvent.Error = error;
					return false;
				}
				try
				{
					// The static method is invoked with the shared parameter buffer, and the boxed
					// bool result is unboxed.
					return (bool)methodInfo.Invoke(null, parameters);
				}
				catch (TargetInvocationException invocationException)
				{
					if (exceptionMode == ExceptionMode.Rethrow)
					{
						throw new ScriptException(invocationException.InnerException);
					}
					if (exceptionMode == ExceptionMode.Catch)
					{
						string pText = TextUtils.FuncJoin((object parameter) => (parameter != null) ? parameter.ToString() : "<null>", parameters, ",");
						UIDebug.LogOnScreenWarning("Failed to execute conditional " + conditional.Data.FullName + "(" + pText + "). See the following exception.", GetOwnerGameObject(), UIDebug.Department.Design, 10f);
						UIDebug.LogOnScreenException(invocationException.InnerException, GetOwnerGameObject(), UIDebug.Department.Design, 10f);
					}
					scriptCallHistoryEvent.Error = "Uncaught exception, see log";
				}
				catch (Exception unexpectedException)
				{
					UIDebug.LogOnScreenWarning("Failed to execute conditional " + conditional.Data.FullName + ". See the following exception.", GetOwnerGameObject(), UIDebug.Department.Programming, 10f);
					UIDebug.LogOnScreenException(unexpectedException, GetOwnerGameObject(), UIDebug.Department.Programming, 10f);
					scriptCallHistoryEvent.Error = "Uncaught exception, see log";
				}
				return false;
			}
			finally
			{
			}
		}

		public static void ExecuteScriptWithOwnerObjects(ScriptCall scriptCall, ExceptionMode exceptionMode)
		{
			ExecuteScriptWithOwnerObjects(scriptCall, isPreference: false, exceptionMode);
		}

		/// <summary>
		/// The call's own Conditional gates it first, under the current owner objects; an empty or
		/// missing one passes. A script with a Party GUID parameter runs once per active party
		/// member, with Party rebound to each member. Animal-companion GUIDs register the companion
		/// or its summoner first. Only the first special GUID parameter found is acted on, because
		/// each branch breaks out of the scan.
		/// </summary>
		private static void ExecuteScriptWithOwnerObjects(ScriptCall scriptCall, bool isPreference, ExceptionMode exceptionMode)
		{
			// A gate that fails simply skips the script, with no log or history entry.
			if (!EvaluateExpressionWithOwnerObjects(scriptCall.Conditional, exceptionMode))
			{
				return;
			}
			bool isPartyScript = false;
			ScriptMethodData methodData;
			if (!isPreference)
			{
				methodData = GetMethodData(scriptCall);
			}
			else
			{
				methodData = GetPreferenceMethodData(scriptCall);
			}
			MethodInfo methodInfo = methodData.MethodInfo;
			if (methodInfo == null)
			{
				return;
			}
			ParameterInfo[] parameterInfo = methodData.ParameterInfo;
			for (int i = 0; i < parameterInfo.Length; i++)
			{
				ParameterInfo parameter = parameterInfo[i];
				if (!(parameter.ParameterType == typeof(Guid)))
				{
					continue;
				}
				// Here the text is parsed through the cache and classified with
				// GetSpecialTypeFromGuid, unlike the fixed-string comparison used for
				// conditionals.
				Guid parameterGuid = StringToGuid(scriptCall.Data.Parameters[i]);
				SpecialCharacterInstanceID.SpecialCharacterInstance specialTypeFromGuid = SpecialCharacterInstanceID.GetSpecialTypeFromGuid(parameterGuid);
				if (specialTypeFromGuid == SpecialCharacterInstanceID.SpecialCharacterInstance.Party)
				{
					isPartyScript = true;
					break;
				}
				if (specialTypeFromGuid == SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanion)
				{
					s_animalCompanionObject = GameUtilities.FindAnimalCompanion(s_ownerGameObject);
					SpecialCharacterInstanceID.Add(s_animalCompanionObject, SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanion);
					break;
				}
				if (specialTypeFromGuid == SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanionMaster)
				{
					s_animalCompanionMasterObject = SummonedCharacter.FindAnimalCompanionSummoner(s_ownerGameObject);
					SpecialCharacterInstanceID.Add(s_animalCompanionMasterObject, SpecialCharacterInstanceID.SpecialCharacterInstance.AnimalCompanionMaster);
					break;
				}
			}
			if (!isPartyScript)
			{
				ExecuteScriptMethod(scriptCall, isPreference, exceptionMode);
				return;
			}
			// This loop uses all active party members, not only the primary ones used by
			// conditional party checks, and a null entry is skipped.
			List<PartyMember> activePartyMembers = PartyManager.Instance.GetActivePartyMembers();
			foreach (PartyMember partyMember in activePartyMembers)
			{
				if (partyMember != null)
				{
					SpecialCharacterInstanceID.Add(partyMember.gameObject, SpecialCharacterInstanceID.SpecialCharacterInstance.Party);
					ExecuteScriptMethod(scriptCall, isPreference, exceptionMode);
				}
			}
			SpecialCharacterInstanceID.Remove(SpecialCharacterInstanceID.SpecialCharacterInstance.Party);
		}

		/// <summary>
		/// Same control flow as ExecuteConditionalMethod, minus a result. The finally block appends
		/// the call to the debug history on every path, even early returns and rethrown exceptions,
		/// unless IsExecutingForAI is set. Once 20 entries exist, the oldest is dropped first.
		/// </summary>
		private static void ExecuteScriptMethod(ScriptCall scriptCall, bool isPreference, ExceptionMode exceptionMode)
		{
			ScriptCallHistoryEvent scriptCallHistoryEvent = new ScriptCallHistoryEvent(scriptCall);
			try
			{
				if (UsePrecompiledScripts)
				{
					if (!CompiledScriptCache.TryGetCompiledScript(scriptCall.Data, out var fn) && CompileLowFrequencyScriptsOnDemand)
					{
						try
						{
							fn = CompiledScriptCache.CompileAndCacheLowFrequencyScriptCall(scriptCall.Data);
						}
						catch (Exception exception)
						{
							Debug.LogError("Failed to compile script '" + scriptCall.Data.FullName + "'. See the following exception.");
							Debug.LogException(exception);
							return;
						}
					}
					if (fn != null)
					{
						try
						{
							fn();
						}
						catch (Exception ex)
						{
							if (exceptionMode == ExceptionMode.Rethrow)
							{
								throw new ScriptException(ex);
							}
							if (exceptionMode == ExceptionMode.Catch)
							{
								UIDebug.LogOnScreenWarning("Failed to execute compiled script " + scriptCall.Data.FullName + ". See the following exception.", GetOwnerGameObject(), UIDebug.Department.Design, 10f);
								UIDebug.LogOnScreenException(ex, GetOwnerGameObject(), UIDebug.Department.Design, 10f);
							}
							scriptCallHistoryEvent.Error = "Uncaught exception, see log";
						}
						return;
					}
				}
				// Preference calls are looked up in the Preferences table, and every other call in
				// the Scripts table.
				ScriptMethodData methodData;
				if (!isPreference)
				{
					methodData = GetMethodData(scriptCall);
				}
				else
				{
					methodData = GetPreferenceMethodData(scriptCall);
				}
				MethodInfo methodInfo = methodData.MethodInfo;
				if (methodInfo == null)
				{
					Debug.LogError("Failed to find script " + scriptCall.Data.FullName + ".", GetOwnerGameObject());
					scriptCallHistoryEvent.Error = "Failed to find script";
					return;
				}
				object[] parameters = GetParameters(methodData, scriptCall.Data, exceptionMode, out var error);
				if (parameters == null)
				{
					scriptCallHistoryEvent.Error = error;
					return;
				}
				try
				{
					methodInfo.Invoke(null, parameters);
				}
				catch (TargetInvocationException invocationException)
				{
					if (exceptionMode == ExceptionMode.Rethrow)
					{
						throw new ScriptException(invocationException.InnerException);
					}
					if (exceptionMode == ExceptionMode.Catch)
					{
						string pText = TextUtils.FuncJoin((object parameter) => (parameter != null) ? parameter.ToString() : "<null>", parameters, ",");
						UIDebug.LogOnScreenWarning("Failed to execute script " + scriptCall.Data.FullName + "(" + pText + "). See the following exception.", GetOwnerGameObject(), UIDebug.Department.Design, 10f);
						UIDebug.LogOnScreenException(invocationException.InnerException, GetOwnerGameObject(), UIDebug.Department.Design, 10f);
					}
					scriptCallHistoryEvent.Error = "Uncaught exception, see log";
				}
				catch (Exception unexpectedException)
				{
					UIDebug.LogOnScreenWarning("Failed to execute script " + scriptCall.Data.FullName + ". See the following exception.", GetOwnerGameObject(), UIDebug.Department.Programming, 10f);
					UIDebug.LogOnScreenException(unexpectedException, GetOwnerGameObject(), UIDebug.Department.Programming, 10f);
					scriptCallHistoryEvent.Error = "Uncaught exception, see log";
				}
			}
			finally
			{
				if (!IsExecutingForAI)
				{
					if (s_scriptDebugHistory.Count >= 20)
					{
						s_scriptDebugHistory.RemoveAt(0);
					}
					s_scriptDebugHistory.Add(scriptCallHistoryEvent);
				}
			}
		}

		/// <summary>
		/// Converts one value-type argument. A Guid always succeeds, because unparseable text
		/// becomes Guid.Empty. int and float use NumberStyles.Number with invariant culture, so
		/// "1,000" parses as 1000 and a comma is never a decimal point. bool accepts "true" or
		/// "false" in any case. Other value types go through Convert.ChangeType, and any exception
		/// is logged and reported as failure.
		/// </summary>
		private static bool TryParseValueType(string parameter, ParameterInfo paramInfo, out object result)
		{
			Type parameterType = paramInfo.ParameterType;
			if (parameterType == GuidType)
			{
				result = StringToGuid(parameter);
				return true;
			}
			if (paramInfo.ParameterType == IntType)
			{
				int intValue = 0;
				bool intParsed = int.TryParse(parameter, NumberStyles.Number, CultureInfo.InvariantCulture, out intValue);
				// On failure, the default 0 is stored in result but the false return makes the
				// caller reject it.
				result = intValue;
				return intParsed;
			}
			if (paramInfo.ParameterType == FloatType)
			{
				float floatValue = 0f;
				bool floatParsed = float.TryParse(parameter, NumberStyles.Number, CultureInfo.InvariantCulture, out floatValue);
				result = floatValue;
				return floatParsed;
			}
			if (paramInfo.ParameterType == BoolType)
			{
				bool boolValue = false;
				bool boolParsed = bool.TryParse(parameter, out boolValue);
				result = boolValue;
				return boolParsed;
			}
			try
			{
				result = Convert.ChangeType(parameter, parameterType, CultureInfo.InvariantCulture);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception, GetOwnerGameObject());
				result = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Runs each script in list order against the same owner objects, so a script that changes
		/// the owner state affects the scripts after it.
		/// </summary>
		private static void ExecuteScriptsWithOwnerObjects(IList<ScriptCall> scriptCalls, ExceptionMode exceptionMode)
		{
			for (int i = 0; i < scriptCalls.Count; i++)
			{
				ExecuteScriptWithOwnerObjects(scriptCalls[i], isPreference: false, exceptionMode);
			}
		}

		/// <summary>
		/// Fills the shared buffer with one typed argument per parameter, so the result is only
		/// valid until the next call with the same count. A count mismatch always warns on screen
		/// and returns null regardless of mode. Enum text that fails to parse falls back to the
		/// first value from Enum.GetValues instead of failing. Reference-type parameters get the
		/// raw string.
		/// </summary>
		public static object[] GetParameters(ScriptMethodData methodData, ScriptCallData callData, ExceptionMode exceptionMode, out string error)
		{
			bool shouldRethrow = exceptionMode == ExceptionMode.Rethrow;
			ParameterInfo[] parameterInfo = methodData.ParameterInfo;
			// The buffer is fetched before the count check, but a mismatch returns null without
			// handing it to anyone.
			object[] parameterBuffer = GetParameterBuffer(parameterInfo.Length);
			if (callData.Parameters.Count != parameterInfo.Length)
			{
				UIDebug.LogOnScreenWarning("Failed to execute script/conditional " + callData.FullName + ": mismatched parameter count.", UIDebug.Department.Design, 10f);
				error = "Mismatched parameter count";
				return null;
			}
			for (int i = 0; i < parameterInfo.Length; i++)
			{
				ParameterInfo parameter = parameterInfo[i];
				if (parameter.ParameterType.IsEnum)
				{
					object value = null;
					try
					{
						Dictionary<string, object> parsedValuesByName;
						if (!s_cachedEnumParsedValues.TryGetValue(parameter.ParameterType, out parsedValuesByName))
						{
							parsedValuesByName = new Dictionary<string, object>();
							s_cachedEnumParsedValues.Add(parameter.ParameterType, parsedValuesByName);
						}
						// Enum.Parse is case-sensitive here, and only successful parses are
						// cached, so bad text is parsed and rejected again on every call.
						if (!parsedValuesByName.TryGetValue(callData.Parameters[i], out value))
						{
							value = Enum.Parse(parameter.ParameterType, callData.Parameters[i]);
							parsedValuesByName.Add(callData.Parameters[i], value);
						}
					}
					catch
					{
						Array values = Enum.GetValues(parameter.ParameterType);
						value = values.GetValue(0);
					}
					parameterBuffer[i] = value;
				}
				else if (parameter.ParameterType.IsValueType)
				{
					if (!TryParseValueType(callData.Parameters[i], parameter, out var parsedValue))
					{
						string errorMessage = "Could not convert '" + callData.Parameters[i] + "' into " + parameter.ParameterType.Name + ".";
						if (shouldRethrow)
						{
							throw new ScriptException(new ArgumentException(errorMessage));
						}
						if (exceptionMode == ExceptionMode.Catch)
						{
							UIDebug.LogOnScreenWarning("Failed to execute script/conditional " + callData.FullName + ": " + errorMessage, UIDebug.Department.Design, 10f);
						}
						error = errorMessage;
						return null;
					}
					parameterBuffer[i] = parsedValue;
					// Special GUIDs that are not allowed for this kind of method are reported by
					// mode, but the value stays in the buffer and conversion continues; only
					// Rethrow stops the call.
					if (parsedValue is Guid)
					{
						SpecialCharacterInstanceID.SpecialCharacterInstance specialTypeFromGuid = SpecialCharacterInstanceID.GetSpecialTypeFromGuid((Guid)parsedValue);
						if (specialTypeFromGuid == SpecialCharacterInstanceID.SpecialCharacterInstance.Invalid)
						{
							continue;
						}
						if (methodData.IsConditional)
						{
							if (!SpecialCharacterInstanceID.IsValidConditionalParameter(specialTypeFromGuid))
							{
								if (shouldRethrow)
								{
									throw new ScriptException(new ArgumentException("Special guid '" + specialTypeFromGuid.ToString() + "' cannot be used as a Conditional parameter."));
								}
								if (exceptionMode == ExceptionMode.Catch)
								{
									UIDebug.LogOnScreenWarning("Special guid '" + specialTypeFromGuid.ToString() + "' cannot be used as a Conditional parameter.", UIDebug.Department.Design, 10f);
								}
							}
						}
						else if (!SpecialCharacterInstanceID.IsValidScriptParameter(specialTypeFromGuid))
						{
							if (shouldRethrow)
							{
								throw new ScriptException(new ArgumentException("Special guid '" + specialTypeFromGuid.ToString() + "' cannot be used as a Script parameter."));
							}
							if (exceptionMode == ExceptionMode.Catch)
							{
								UIDebug.LogOnScreenWarning("Special guid '" + specialTypeFromGuid.ToString() + "' cannot be used as a Script parameter.", UIDebug.Department.Design, 10f);
							}
						}
					}
				}
				else
				{
					parameterBuffer[i] = callData.Parameters[i];
				}
			}
			error = string.Empty;
			return parameterBuffer;
		}

		/// <summary>
		/// Reads request lines of the form "type|name|…" and skips lines with fewer than two fields
		/// or whose first field does not parse as a ScriptSyncType. For each Variables row it
		/// writes "type|name|value|comments" with the current global value. Every earlier file with
		/// the same prefix in the output folder is deleted before the new timestamped file is
		/// written.
		/// </summary>
		public static void OutputConversationVariablesToFile(string requestFilename)
		{
			if (!File.Exists(requestFilename))
			{
				return;
			}
			List<string> variableLines = new List<string>();
			using (StreamReader streamReader = new StreamReader(requestFilename))
			{
				while (!streamReader.EndOfStream)
				{
					string[] requestFields = streamReader.ReadLine().Split('|');
					if (requestFields.Length <= 1)
					{
						continue;
					}
					Scripts.ScriptSyncType scriptSyncType;
					try
					{
						scriptSyncType = (Scripts.ScriptSyncType)Enum.Parse(typeof(Scripts.ScriptSyncType), requestFields[0]);
					}
					catch
					{
						continue;
					}
					if (scriptSyncType == Scripts.ScriptSyncType.Variables)
					{
						// Only the first two request fields are read; any further fields on the
						// line are ignored.
						int variable = GlobalVariables.Instance.GetVariable(requestFields[1]);
						string comments = GlobalVariables.GetComments(requestFields[1]);
						variableLines.Add(requestFields[0] + "|" + requestFields[1] + "|" + variable + "|" + comments);
					}
				}
				streamReader.Close();
			}
			string path = FileUtility.CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Northwind Tools/Live Sync/conversation_debugger_variables_live_sync_" + DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss") + ".txt");
			FileUtility.CreateDirectory(Path.GetDirectoryName(path));
			FileUtility.RemoveReadOnly(path);
			// The listing happens before the new file is created, so only older snapshots are
			// deleted.
			string[] files = Directory.GetFiles(Path.GetDirectoryName(path), "conversation_debugger_variables_live_sync_*");
			for (int i = 0; i < files.Length; i++)
			{
				FileUtility.DeleteFile(files[i]);
			}
			using StreamWriter streamWriter = new StreamWriter(path);
			foreach (string variableLine in variableLines)
			{
				streamWriter.WriteLine(variableLine);
			}
			streamWriter.Close();
		}

		/// <summary>
		/// Checks every parameter typed as Operator and returns true as soon as one parses to
		/// LessThan or LessThanOrEqualTo. Text that fails to parse falls back to the first enum
		/// value, the same rule GetParameters uses.
		/// </summary>
		public static bool DoesConditionalHaveLessThanOperator(ConditionalCall conditional)
		{
			ScriptMethodData methodData = GetMethodData(conditional);
			ParameterInfo[] parameterInfo = methodData.ParameterInfo;
			for (int i = 0; i < parameterInfo.Length; i++)
			{
				ParameterInfo parameter = parameterInfo[i];
				if (!(parameter.ParameterType == typeof(Game.GameData.Operator)))
				{
					continue;
				}
				object value = null;
				try
				{
					if (!s_cachedEnumParsedValues.TryGetValue(parameter.ParameterType, out var parsedValuesByName))
					{
						parsedValuesByName = new Dictionary<string, object>();
						s_cachedEnumParsedValues.Add(parameter.ParameterType, parsedValuesByName);
					}
					if (!parsedValuesByName.TryGetValue(conditional.Data.Parameters[i], out value))
					{
						value = Enum.Parse(parameter.ParameterType, conditional.Data.Parameters[i]);
						parsedValuesByName.Add(conditional.Data.Parameters[i], value);
					}
				}
				catch
				{
					Array values = Enum.GetValues(parameter.ParameterType);
					value = values.GetValue(0);
				}
				Game.GameData.Operator @operator = (Game.GameData.Operator)value;
				if (@operator == Game.GameData.Operator.LessThan || @operator == Game.GameData.Operator.LessThanOrEqualTo)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Walks nested expressions depth-first and returns true on the first call whose method
		/// carries ScriptRequiresPotentialTargetCacheAttribute; calls with unknown methods are
		/// skipped. The expression and every nested one must have non-null Components.
		/// </summary>
		public static bool DoesExpressionRequirePotentialTargetCache(ConditionalExpression expression)
		{
			for (int i = 0; i < expression.Components.Count; i++)
			{
				ExpressionComponent expressionComponent = expression.Components[i];
				if (expressionComponent is ConditionalCall)
				{
					ConditionalCall call = expressionComponent as ConditionalCall;
					MethodInfo methodInfo = GetMethodInfo(call);
					if (methodInfo != null && Attribute.IsDefined(methodInfo, typeof(ScriptRequiresPotentialTargetCacheAttribute)))
					{
						return true;
					}
				}
				else if (expressionComponent is ConditionalExpression && DoesExpressionRequirePotentialTargetCache(expressionComponent as ConditionalExpression))
				{
					return true;
				}
			}
			return false;
		}
	}
}
