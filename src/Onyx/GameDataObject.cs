/*
 * Loads a game data record and its components from JSON, reading the stream token by token with a
 * Newtonsoft JsonTextReader. Parse walks the components array and hands each object to
 * ParseComponent, which resolves its $type through a cached reflection lookup and then lets the
 * component read the rest of its own object. After loading, UpdateReferences lets each component
 * resolve its references through a provider and update its required components. The public static
 * helpers read single values (colors, vectors, Guid references, typed arrays, GameDataStructure
 * arrays, flow-chart conditionals and script calls) from the shared reader. They expect the reader
 * just before the value, typically right after its property name, and log and skip unknown
 * properties with DiscardNextBlock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Game;
using UnityEngine;
using Game.GameData;
using LogicalOperator = OEIFormats.FlowCharts.LogicalOperator;

namespace Onyx
{
	/// <summary>
	/// Abstract base for game data records whose content is a list of GameDataComponent objects;
	/// the Components list stays null until Parse or InitEmptyGameDataObject creates it.
	/// </summary>
	[Serializable]
	public abstract class GameDataObject : DataObject
	{
		/// <summary>
		/// Only this class assigns the list; Parse, InitEmptyGameDataObject and OverrideContents
		/// change it, and the lookups and UpdateReferences assume it is non-null.
		/// </summary>
		public List<GameDataComponent> Components { get; private set; }

		/// <summary>
		/// Property names in the JSON form; ComponentsTag is also matched by ParseExpression as the
		/// name of a conditional expression's component array.
		/// </summary>
		public const string DebugNameTag = "DebugName";
		public const string IDTag = "ID";
		public const string ComponentsTag = "Components";

		/// <summary>
		/// ParseComponent requires this to be the first property of every component object and
		/// throws on any other first property.
		/// </summary>
		protected const string TypeTag = "$type";
		protected const string NotTag = "Not";
		protected const string OperatorTag = "Operator";
		/// <summary>
		/// Compared with exact, case-sensitive equality against a $type value, so both the type
		/// name and the assembly part must match character for character.
		/// </summary>
		protected const string ConditionalCallTag = "OEIFormats.FlowCharts.ConditionalCall, OEIFormats";
		protected const string ConditionalExpressionTag = "OEIFormats.FlowCharts.ConditionalExpression, OEIFormats";

		protected GameDataObject ()
		{
		}

		/// <summary>
		/// Falls back to the base ToString when DebugName is null.
		/// </summary>
		public override string ToString()
		{
			if (this.DebugName != null)
			{
				return this.DebugName;
			}
			else
			{
				return base.ToString();
			}
		}

		/// <summary>
		/// Null-safe variant that returns the literal text "null" for a missing object instead of
		/// throwing.
		/// </summary>
		public static string GetDebugName(GameDataObject obj)
		{
			if (obj != null)
			{
				return obj.DebugName;
			}
			else
			{
				return "null";
			}
		}

		/// <summary>
		/// When the game data HUD is visible, the name is wrapped as link text that carries the ID
		/// string; otherwise the plain DebugName is returned.
		/// </summary>
		public string GetDebugName()
		{
			if (!GameDataHUD.IsVisible)
			{
				return this.DebugName;
			}
			return TextTagging.CreateLinkText(TextTagging.LinkProtocol.DebugGameData, this.ID.ToString(), this.DebugName);
		}

		public override DataObjectType GetDataType()
		{
			return DataObjectType.GameData;
		}

		public bool IsAlive = true;

		/// <summary>
		/// Resets this object to a placeholder with ID Guid.Empty and an empty component list; the
		/// list is created first so that AssignComponentLinks overrides run against an existing,
		/// empty list.
		/// </summary>
		protected void InitEmptyGameDataObject()
		{
			this.DebugName = "Empty";
			this.ID = Guid.Empty;
			this.Components = new List<GameDataComponent>();
			this.AssignComponentLinks ();
		}

		/// <summary>
		/// Hook for subclasses; the base does nothing, and InitEmptyGameDataObject calls it last.
		/// </summary>
		public virtual void AssignComponentLinks ()
		{
		}

		#region Parsing

		/// <summary>
		/// Expects the reader just before the Components array value, then reads StartArray, one
		/// component per object, EndArray, and finally requires EndObject, so Components must be
		/// the last property of the enclosing object. Any other token throws
		/// GameDataBundleLoadException naming DebugName. An existing list is kept, so a second call
		/// appends components or, with allowPartialOverride, updates them.
		/// </summary>
		public void Parse (JsonTextReader jsonReader, bool allowPartialOverride)
		{
			// Created only when missing, so an object parsed a second time keeps its earlier
			// components.
			if (this.Components == null)
			{
				this.Components = new List<GameDataComponent>();
			}
			jsonReader.Read();
			if (jsonReader.TokenType != JsonToken.StartArray)
			{
				throw new GameDataBundleLoadException("Expected token of type StartArray, but got '" + jsonReader.TokenType + "' instead, on object '" + this.DebugName + "'.");
			}
			// Each StartObject is one component; this loop relies on ParseComponent leaving the
			// reader at that component's EndObject, so the next Read lands on the next element or
			// on EndArray.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartObject)
				{
					this.ParseComponent(jsonReader, allowPartialOverride);
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
				else
				{
					throw new GameDataBundleLoadException("Expected token of type StartObject or EndArray, but got '" + jsonReader.TokenType + "' instead, on object '" + this.DebugName + "'.");
				}
			}
			// The token after EndArray must close the owning object, so a property placed after
			// Components fails here.
			jsonReader.Read();
			if (jsonReader.TokenType != JsonToken.EndObject)
			{
				throw new GameDataBundleLoadException("Expected token of type EndObject, but got '" + jsonReader.TokenType + "' instead, on object '" + this.DebugName + "'.");
			}
		}
		
		/// <summary>
		/// Called with the reader on a component's StartObject. It reads the $type name, resolves
		/// it to a Type, then hands the reader to the component's own Parse for the remaining
		/// properties.
		/// </summary>
		private void ParseComponent (JsonTextReader jsonReader, bool allowPartialOverride)
		{
			// Read the type of this component
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.PropertyName)
			{
				string propertyName = jsonReader.Value as string;
				if (TypeTag.Equals(propertyName))
				{
					// ReadAsString advances onto the $type value, the type name that
					// GetComponentType resolves.
					string typeName = jsonReader.ReadAsString();
					Type type = GetComponentType(typeName);

					if (type == null)
					{
						throw new GameDataBundleLoadException("Component of unknown type '" + typeName + "', on object '" + this.DebugName + "'.");
					}

					GameDataComponent component = null;

					// With partial override, a component whose runtime type equals the resolved
					// type exactly is parsed again in place, so the new JSON updates its fields
					// instead of adding a duplicate; an instance of a subclass does not match.
					if ( allowPartialOverride ) {
						component = this.GetComponent(type);					
						if ( component != null ) {
							component.Parse(jsonReader);
							return;
						}
					}

					// Activator throws if the type has no public parameterless constructor; a type
					// that is not a GameDataComponent yields null from the as-cast and triggers
					// the exception below.
					component = Activator.CreateInstance(type) as GameDataComponent;

					if (component == null)
					{
						throw new GameDataBundleLoadException("Failed to construct GameDataComponent of type '" + type.Name + "', on object '" + this.DebugName + "'.");
					}

					// Added before parsing, so if component.Parse throws, the partly filled
					// component is already in the list.
					this.Components.Add(component);

					component.Parse(jsonReader);
				}
				else
				{
					throw new GameDataBundleLoadException("The first property on a component must be '$type' (object: '" + this.DebugName + "')");
				}
			}
			else
			{
				throw new GameDataBundleLoadException("Expected token of type PropertyName, but got '" + jsonReader.TokenType + "' instead, on object '" + this.DebugName + "'.");
			}
		}

		/// <summary>
		/// Shared by all instances, keyed by the exact $type string.
		/// </summary>
		private static Dictionary<string, Type> s_typeLookup = new Dictionary<string, Type>();

		/// <summary>
		/// Type.GetType needs an assembly-qualified name for types outside the calling assembly and
		/// mscorlib. Only successful lookups are cached, so an unknown name is resolved again on
		/// every call and returns null each time.
		/// </summary>
		private static Type GetComponentType (string name)
		{
			Type type;
			if (!s_typeLookup.TryGetValue(name, out type))
			{
				type = Type.GetType(name);
				if (type != null)
				{
					s_typeLookup.Add(name, type);
				}
				return type;
			}
			else
			{
				return type;
			}
		}
		
		#endregion
		
		/// <summary>
		/// Runs after loading: for each component in list order, its references are resolved
		/// through the provider and then its required components are updated against this object,
		/// so component 0 finishes both steps before component 1 starts. Throws if Components was
		/// never created.
		/// </summary>
		public void UpdateReferences (IGameDataProvider gameDataManager)
		{
			for (int i = 0; i < this.Components.Count; ++i)
			{
				this.Components[i].UpdateReferences(gameDataManager);
				this.Components[i].UpdateRequiredComponents(this);
			}
		}

		/// <summary>
		/// Returns the first component whose runtime type equals type exactly; derived types are
		/// not matched, unlike GetComponent&lt;T&gt;, and null is returned when none matches.
		/// </summary>
		public GameDataComponent GetComponent (Type type)
		{
			for (int i = 0; i < this.Components.Count; ++i)
			{
				if (this.Components[i].GetType() == type)
				{
					return this.Components[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The as-cast means the first component that is a T or derives from T is returned; null if
		/// none.
		/// </summary>
		public T GetComponent<T> () where T : GameDataComponent
		{
			for (int i = 0; i < this.Components.Count; ++i)
			{
				T component = this.Components[i] as T;
				if (component != null) {
					return component;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies DebugName and the component references from another object; ID is not copied, and
		/// the same component instances end up in both lists. Passing this object itself leaves its
		/// list empty, because AddRange then reads the list just cleared.
		/// </summary>
		public void OverrideContents (GameDataObject gameDataObject)
		{
			this.DebugName = gameDataObject.DebugName;
			this.Components.Clear();
			this.Components.AddRange(gameDataObject.Components);
		}

		/// <summary>
		/// Reads the next token; if it is not StartObject, a new OEIColor is returned and only that
		/// one token is consumed. Otherwise R, G, B and A are read as decimals and cast to float,
		/// so {"R":0.5,"A":1} sets R to 0.5 and A to 1 and leaves G and B as a new OEIColor has
		/// them.
		/// </summary>
		public static OEIFormats.OEIColor ParseColor (JsonTextReader jsonReader)
		{
			OEIFormats.OEIColor retval = new OEIFormats.OEIColor();
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.StartObject)
			{
				while (jsonReader.Read())
				{
					if (jsonReader.TokenType == JsonToken.PropertyName)
					{
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("R"))
						{
							// Casting the nullable decimal throws if the JSON value is null.
							retval.R = (float)jsonReader.ReadAsDecimal();
						}
						else if (propertyName.Equals("G"))
						{
							retval.G = (float)jsonReader.ReadAsDecimal();
						}
						else if (propertyName.Equals("B"))
						{
							retval.B = (float)jsonReader.ReadAsDecimal();
						}
						else if (propertyName.Equals("A"))
						{
							retval.A = (float)jsonReader.ReadAsDecimal();
						}
						else
						{
							Debug.LogError("ParseColor read unexpected property '" + propertyName + "'.");
							JsonUtilities.DiscardNextBlock(jsonReader);
						}
					}
					else if (jsonReader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Same pattern as ParseColor with lowercase x and y keys; a non-object value or missing
		/// keys leave the components at zero.
		/// </summary>
		public static Vector2 ParseVector2 (JsonTextReader jsonReader)
		{
			Vector2 retval = new Vector2();
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.StartObject)
			{
				while (jsonReader.Read())
				{
					if (jsonReader.TokenType == JsonToken.PropertyName)
					{
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("x"))
						{
							decimal? value = jsonReader.ReadAsDecimal();
							retval.x = (float)value;
						}
						else if (propertyName.Equals("y"))
						{
							retval.y = (float)jsonReader.ReadAsDecimal();
						}
						else
						{
							Debug.LogError("ParseVector2 read unexpected property '" + propertyName + "'.");
							JsonUtilities.DiscardNextBlock(jsonReader);
						}
					}
					else if (jsonReader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Same as ParseVector2 with an added z key; absent keys stay 0.
		/// </summary>
		public static Vector3 ParseVector3 (JsonTextReader jsonReader)
		{
			Vector3 retval = new Vector3();
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.StartObject)
			{
				while (jsonReader.Read())
				{
					if (jsonReader.TokenType == JsonToken.PropertyName)
					{
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("x"))
						{
							decimal? value = jsonReader.ReadAsDecimal();
							retval.x = (float)value;
						}
						else if (propertyName.Equals("y"))
						{
							decimal? value = jsonReader.ReadAsDecimal();
							retval.y = (float)value;
						}
						else if (propertyName.Equals("z"))
						{
							retval.z = (float)jsonReader.ReadAsDecimal();
						}
						else
						{
							Debug.LogError("ParseVector3 read unexpected property '" + propertyName + "'.");
							JsonUtilities.DiscardNextBlock(jsonReader);
						}
					}
					else if (jsonReader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Reads an object of the form {"GuidString": "..."}; a missing key or a non-object value
		/// yields Guid.Empty, and new Guid throws on a malformed string.
		/// </summary>
		public static Guid ParseReference (JsonTextReader jsonReader)
		{
			Guid retval = Guid.Empty;
			jsonReader.Read();
			if (jsonReader.TokenType == JsonToken.StartObject)
			{
				while (jsonReader.Read())
				{
					if (jsonReader.TokenType == JsonToken.PropertyName)
					{
						string propertyName = jsonReader.Value as string;
						if (propertyName.Equals("GuidString"))
						{
							retval = new Guid(jsonReader.ReadAsString());
						}
						else
						{
							Debug.LogError("ParseReference read unexpected property '" + propertyName + "'.");
							JsonUtilities.DiscardNextBlock(jsonReader);
						}
					}
					else if (jsonReader.TokenType == JsonToken.EndObject)
					{
						break;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Skips tokens until the array starts, then collects each string element as a Guid and
		/// returns at that array's EndArray. An EndArray met before any StartArray, or the end of
		/// input, returns the list as built so far.
		/// </summary>
		public static List<Guid> ParseGuidArray (JsonTextReader jsonReader)
		{
			List<Guid> retval = new List<Guid>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(new Guid(jsonReader.Value as string));
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Elements must be JSON strings, so ["3","-7"] gives 3 and -7, while numeric tokens are
		/// passed over without being added. Parsing uses the invariant culture, and a string
		/// outside the int range throws OverflowException.
		/// </summary>
		public static List<int> ParseIntArray (JsonTextReader jsonReader)
		{
			List<int> retval = new List<int>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(Int32.Parse(jsonReader.Value as string, CultureInfo.InvariantCulture));
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Same shape as ParseIntArray; a string such as "-1" throws OverflowException because it
		/// is below the uint range.
		/// </summary>
		public static List<uint> ParseUintArray (JsonTextReader jsonReader)
		{
			List<uint> retval = new List<uint>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(UInt32.Parse(jsonReader.Value as string, CultureInfo.InvariantCulture));
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// The invariant culture makes "1.5" parse as one and a half whatever the machine's decimal
		/// separator is.
		/// </summary>
		public static List<float> ParseFloatArray (JsonTextReader jsonReader)
		{
			List<float> retval = new List<float>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(Single.Parse(jsonReader.Value as string, CultureInfo.InvariantCulture));
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Boolean.Parse accepts "true" or "false" in any letter case; any other string throws
		/// FormatException.
		/// </summary>
		public static List<bool> ParseBoolArray (JsonTextReader jsonReader)
		{
			List<bool> retval = new List<bool>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(Boolean.Parse(jsonReader.Value as string));
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Collects string elements verbatim; element tokens of any other kind are ignored.
		/// </summary>
		public static List<string> ParseStringArray (JsonTextReader jsonReader)
		{
			List<string> retval = new List<string>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.String)
						{
							retval.Add(jsonReader.Value as string);
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Each object element becomes one color, read with the same R, G, B and A rules as
		/// ParseColor; the innermost loop stops at that object's EndObject and the middle loop at
		/// the array's EndArray.
		/// </summary>
		public static List<OEIFormats.OEIColor> ParseColorArray (JsonTextReader jsonReader)
		{
			List<OEIFormats.OEIColor> retval = new List<OEIFormats.OEIColor>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.StartObject)
						{
							OEIFormats.OEIColor colorValue = new OEIFormats.OEIColor();
							retval.Add(colorValue);
							while (jsonReader.Read())
							{
								if (jsonReader.TokenType == JsonToken.PropertyName)
								{
									string propertyName = jsonReader.Value as string;
									if (propertyName.Equals("R"))
									{
										colorValue.R = (float)jsonReader.ReadAsDecimal();
									}
									else if (propertyName.Equals("G"))
									{
										colorValue.G = (float)jsonReader.ReadAsDecimal();
									}
									else if (propertyName.Equals("B"))
									{
										colorValue.B = (float)jsonReader.ReadAsDecimal();
									}
									else if (propertyName.Equals("A"))
									{
										colorValue.A = (float)jsonReader.ReadAsDecimal();
									}
									else
									{
										Debug.LogError("ParseColorArray read unexpected property '" + propertyName + "'.");
										JsonUtilities.DiscardNextBlock(jsonReader);
									}
								}
								else if (jsonReader.TokenType == JsonToken.EndObject)
								{
									break;
								}
							}
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Both outcomes of the emptiness check call the one-argument overload, so the result is
		/// always a newly parsed array and existingArray's elements are not carried over.
		/// </summary>
		public static T[] ParseArray<T> (JsonTextReader jsonReader, T[] existingArray) where T : GameDataStructure, new()
		{
			return existingArray.IsNullOrEmpty<T>() ? ParseArray<T>(jsonReader) : ParseArray<T> (jsonReader);
		}
		
		/// <summary>
		/// For each object element a new T is created and added, then its Parse is called with the
		/// reader on that element's StartObject so it consumes that object; non-object elements are
		/// ignored.
		/// </summary>
		public static T[] ParseArray<T> (JsonTextReader jsonReader) where T : GameDataStructure, new()
		{
			List<T> retval = new List<T>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.StartObject)
						{
							T ary_elem = new T();
							retval.Add(ary_elem);
							ary_elem.Parse(jsonReader);
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							return retval.ToArray();
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndArray)
				{
					break;
				}
			}
			return retval.ToArray();
		}

		/// <summary>
		/// Skips to the first StartObject and fills a new expression from that object's properties;
		/// an EndObject seen first returns an empty expression.
		/// </summary>
		public static ConditionalExpression ParseConditional (JsonTextReader jsonReader)
		{
			ConditionalExpression expression = new ConditionalExpression();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartObject)
				{
					ParseExpression(jsonReader, expression);
					break;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return expression;
		}

		/// <summary>
		/// Reads an object holding Conditional and Scripts properties in either order and returns
		/// as soon as that object's EndObject is reached.
		/// </summary>
		public static ConditionalScript ParseConditionalScript (JsonTextReader jsonReader)
		{
			ConditionalScript conditionalScript = new ConditionalScript();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartObject)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.PropertyName)
						{
							string propertyName = jsonReader.Value as string;
							if (propertyName.Equals("Conditional"))
							{
								conditionalScript.Conditional = ParseConditional(jsonReader);
							}
							else if (propertyName.Equals("Scripts"))
							{
								conditionalScript.Scripts = ParseScript(jsonReader);
							}
							else
							{
								Debug.LogError("ParseConditionalScript read unexpected property '" + propertyName + "'.");
								JsonUtilities.DiscardNextBlock(jsonReader);
							}
						}
						else if (jsonReader.TokenType == JsonToken.EndObject)
						{
							return conditionalScript;
						}
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return conditionalScript;
		}

		/// <summary>
		/// Finds the array, turns each object element into a ScriptCall through ParseScriptCall,
		/// and stops after the array's EndArray; an EndObject reached before any array returns an
		/// empty list.
		/// </summary>
		public static List<ScriptCall> ParseScript (JsonTextReader jsonReader)
		{
			List<ScriptCall> retval = new List<ScriptCall>();
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.StartArray)
				{
					while (jsonReader.Read())
					{
						if (jsonReader.TokenType == JsonToken.StartObject)
						{
							ScriptCall script_call = new ScriptCall();
							retval.Add(script_call);
							ParseScriptCall(jsonReader, script_call);
						}
						else if (jsonReader.TokenType == JsonToken.EndArray)
						{
							break;
						}
					}
					break;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Called on an element's StartObject, whose first property must be $type. A
		/// ConditionalExpression or ConditionalCall type name selects the parser that reads the
		/// rest of that object. Any other type name, or a different first property, returns null,
		/// and ParseExpression adds that null to its Components as well.
		/// </summary>
		static ExpressionComponent ParseExpressionComponent (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (TypeTag.Equals(propertyName))
					{
						jsonReader.Read();
						if (jsonReader.TokenType == JsonToken.String)
						{
							string assemblyName = jsonReader.Value as string;
							if (assemblyName.Equals(ConditionalExpressionTag))
							{
								ConditionalExpression conditionalExpression = new ConditionalExpression();
								ParseExpression(jsonReader, conditionalExpression);
								return conditionalExpression;
							}
							else if (assemblyName.Equals(ConditionalCallTag))
							{
								ConditionalCall conditionalCall = new ConditionalCall();
								ParseConditionalCall(jsonReader, conditionalCall);
								return conditionalCall;
							}
							else
							{
								return null;
							}
						}
					}
					break;
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads properties up to the expression's closing EndObject. Operator is read as an
		/// integer and cast to LogicalOperator. Each object in the Components array goes to
		/// ParseExpressionComponent, which can call back into this method, so expressions nest to
		/// any depth.
		/// </summary>
		static void ParseExpression (JsonTextReader jsonReader, ConditionalExpression expression)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals(OperatorTag))
					{
						expression.Operator = (LogicalOperator)jsonReader.ReadAsInt32();
					}
					else if (propertyName.Equals(ComponentsTag))
					{
						// Advances to the array start; once the inner loop meets EndArray, the
						// break returns control to the property loop.
						while (jsonReader.Read())
						{
							if (jsonReader.TokenType == JsonToken.StartArray)
							{
								while (jsonReader.Read())
								{
									if (jsonReader.TokenType == JsonToken.StartObject)
									{
										expression.Components.Add(ParseExpressionComponent(jsonReader));
									}
									else if (jsonReader.TokenType == JsonToken.EndArray)
									{
										break;
									}
								}
								break;
							}
							else if (jsonReader.TokenType == JsonToken.EndArray)
							{
								break;
							}
						}
					}
					else
					{
						Debug.LogError("ParseExpression read unexpected property '" + propertyName + "'.");
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Not is read as text and converted with Boolean.Parse; Data is parsed into the existing
		/// call.Data only when its value is an object.
		/// </summary>
		static void ParseConditionalCall (JsonTextReader jsonReader, ConditionalCall call)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals(NotTag))
					{
						call.Not = Boolean.Parse(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals(OperatorTag))
					{
						call.Operator = (LogicalOperator)jsonReader.ReadAsInt32();
					}
					else if (propertyName.Equals("Data"))
					{
						// Moves onto the Data value so that ParseScriptCallData starts inside the
						// object.
						jsonReader.Read();
						if (jsonReader.TokenType == JsonToken.StartObject)
						{
							ParseScriptCallData(jsonReader, call.Data);
						}
					}
					else
					{
						Debug.LogError("ParseConditionalCall read unexpected property '" + propertyName + "'.");
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Fills an existing ScriptCall property by property until its EndObject.
		/// </summary>
		static void ParseScriptCall (JsonTextReader jsonReader, ScriptCall call)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("Data"))
					{
						jsonReader.Read();
						if (jsonReader.TokenType == JsonToken.StartObject)
						{
							ParseScriptCallData(jsonReader, call.Data);
						}
					}
					else if (propertyName.Equals("Conditional"))
					{
						// Unlike ParseConditional, the reader is still on the property name here.
						// ParseExpression's loop passes over the value's StartObject, reads its
						// properties and returns at that object's EndObject, so this loop resumes
						// with the call's next property.
						ParseExpression(jsonReader, call.Conditional);
					}
					else
					{
						Debug.LogError("ParseScriptCall read unexpected property '" + propertyName + "'.");
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Reads FullName and the string Parameters into the given data object. UnrealCall,
		/// FunctionHash, ParameterHash and Flags are skipped without logging, while any other
		/// property is logged as an error and then skipped.
		/// </summary>
		static void ParseScriptCallData (JsonTextReader jsonReader, ScriptCallData scriptCallData)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("FullName"))
					{
						scriptCallData.FullName = jsonReader.ReadAsString();
					}
					else if (propertyName.Equals("Parameters"))
					{
						// Parameters are appended, so data parsed twice into one object
						// accumulates parameters; non-string elements are ignored.
						jsonReader.Read();
						if (jsonReader.TokenType == JsonToken.StartArray)
						{
							while (jsonReader.Read())
							{
								if (jsonReader.TokenType == JsonToken.String)
								{
									scriptCallData.Parameters.Add(jsonReader.Value as string);
								}
								else if (jsonReader.TokenType == JsonToken.EndArray)
								{
									break;
								}
							}
						}
					}
					else if (propertyName.Equals("UnrealCall"))
					{
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
					else if (propertyName.Equals("FunctionHash"))
					{
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
					else if (propertyName.Equals("ParameterHash"))
					{
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
					else if (propertyName.Equals("Flags"))
					{
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
					else
					{
						Debug.LogError("ParseScriptCallData read unexpected property '" + propertyName + "'.");
						JsonUtilities.DiscardNextBlock(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
