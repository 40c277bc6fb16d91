/*
 * Reads a JSON file of conversation flowcharts into a bundle of ConversationData by walking
 * Json.NET's streaming reader token by token instead of deserializing whole objects. LoadJson
 * finds the Conversations array and hands each object in it to ParseConversationData, which
 * dispatches on property names to parsers for character mappings, nodes, links and class
 * extenders. Nodes and links are built from their $type value, which must be their first property,
 * and then filled by chains of property parsers that try the general fields first and return a
 * bool saying whether they used the name. All parsers share the one reader and leave it on the
 * last token they consumed, so the caller's next Read carries on from there. An exception anywhere
 * in parsing is logged and gives an empty bundle.
 */
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.FlowCharts.Quests;
using Game;
using OEIFormats;
using OEIFormats.FlowCharts.Chatter;
using UnityEngine;

public class ConversationBundle : DataBundle<ConversationData>
{
	/// <summary>
	/// Filled only by LoadJson and exposed through DataObjects.
	/// </summary>
	private List<ConversationData> Conversations;

	private const string ConversationsTag = "Conversations";
	/// <summary>
	/// Json.NET's type metadata property; node and link objects are only recognized when it is
	/// their first property.
	/// </summary>
	private const string TypeTag = "$type";
	private const string TypeIDTag = "TypeID";
	private const string IDTag = "ID";
	private const string FilenameTag = "Filename";
	private const string ConversationScriptNodeTag = "ConversationScriptNode";
	private const string CharacterMappingsTag = "CharacterMappings";
	private const string NodesTag = "Nodes";
	private const string ClassExtenderTag = "ClassExtender";
	private const string ExtendedPropertiesTag = "ExtendedProperties";
	private const string GuidTag = "Guid";
	private const string InstanceTagTag = "InstanceTag";
	/// <summary>
	/// The node and link type tags are full type-and-assembly strings, compared exactly against the
	/// $type value, so any difference in namespace or assembly name makes the object go
	/// unrecognized.
	/// </summary>
	private const string TalkNodeTag = "OEIFormats.FlowCharts.Conversations.TalkNode, OEIFormats";
	private const string PlayerResponseNodeTag = "OEIFormats.FlowCharts.Conversations.PlayerResponseNode, OEIFormats";
	private const string ScriptNodeTag = "OEIFormats.FlowCharts.Conversations.ScriptNode, OEIFormats";
	private const string TriggerConversationNodeTag = "OEIFormats.FlowCharts.Conversations.TriggerConversationNode, OEIFormats";
	private const string BankNodeTag = "OEIFormats.FlowCharts.BankNode, OEIFormats";
	private const string NodeIDTag = "NodeID";
	private const string ContainerNodeIDTag = "ContainerNodeID";
	private const string LinksTag = "Links";
	private const string DialogueLinkTag = "OEIFormats.FlowCharts.Conversations.DialogueLink, OEIFormats";
	private const string QuestLinkTag = "OEIFormats.FlowCharts.Quests.QuestLink, OEIFormats";
	private const string ChatterLinkTag = "OEIFormats.FlowCharts.Chatter.ChatterLink, OEIFormats";
	private const string ConditionalsTag = "Conditionals";
	private const string OnEnterScriptsTag = "OnEnterScripts";
	private const string OnExitScriptsTag = "OnExitScripts";
	private const string OnUpdateScriptsTag = "OnUpdateScripts";
	private const string NotSkippableTag = "NotSkippable";
	private const string IsQuestionNodeTag = "IsQuestionNode";
	private const string HideSpeakerTag = "HideSpeaker";
	private const string IsTempTextTag = "IsTempText";
	private const string PlayVOAs3DSoundTag = "PlayVOAs3DSound";
	private const string PlayTypeTag = "PlayType";
	private const string PersistenceTag = "Persistence";
	private const string NoPlayRandomWeightTag = "NoPlayRandomWeight";
	private const string DisplayTypeTag = "DisplayType";
	private const string VOPositioningTag = "VOPositioning";
	private const string RequiresValidChildNodeTag = "RequiresValidChildNode";
	private const string ConversationGuidTag = "ConversationGuid";
	private const string StartNodeIDTag = "StartNodeID";
	private const string SpeakerGuidTag = "SpeakerGuid";
	private const string ListenerGuidTag = "ListenerGuid";
	private const string ExternalVOTag = "ExternalVO";
	private const string HasVOTag = "HasVO";
	private const string BankNodePlayTypeTag = "BankNodePlayType";
	private const string ChildNodeIDsTag = "ChildNodeIDs";
	private const string FromNodeIDTag = "FromNodeID";
	private const string ToNodeIDTag = "ToNodeID";
	private const string PointsToGhostTag = "PointsToGhost";
	private const string RandomWeightTag = "RandomWeight";
	private const string PlayQuestionNodeVOTag = "PlayQuestionNodeVO";
	private const string QuestionNodeTextDisplayTag = "QuestionNodeTextDisplay";
	private const string RequiredToExitObjectiveTag = "RequiredToExitObjective";
	private const string FailObjectiveTag = "FailObjective";

	public override List<ConversationData> DataObjects { get { return Conversations; } }

	/// <summary>
	/// Returns a fresh bundle when the file is missing or parsing throws, so callers get a bundle
	/// in every case rather than an exception.
	/// </summary>
	public static ConversationBundle LoadJson( string filename )
	{
		if ( !File.Exists( filename ) )
			return new ConversationBundle();

		using ( StreamReader reader = new StreamReader( filename ) )
		{
			using ( JsonTextReader jsonReader = new JsonTextReader( reader ) )
			{
				try
				{
					ConversationBundle bundle = new ConversationBundle();
					bundle.Conversations = new List<ConversationData>();

					// Scans forward to an object whose first property is Conversations; objects
					// that start with any other property are passed over token by token.
					while ( jsonReader.Read() )
					{
						if ( jsonReader.TokenType == JsonToken.StartObject )
						{
							jsonReader.Read();

							if ( jsonReader.TokenType == JsonToken.PropertyName && ConversationsTag.Equals( jsonReader.Value as string ) )
							{
								jsonReader.Read();
								if ( jsonReader.TokenType == JsonToken.StartArray )
								{
									// This loop runs to the end of the stream, so each StartObject
									// it meets that no nested parser has consumed becomes a new
									// conversation.
									while ( jsonReader.Read() )
									{
										if ( jsonReader.TokenType == JsonToken.StartObject )
										{
											ConversationData conversation = new ConversationData();
											// The conversation is added before it is parsed, but a
											// throw inside ParseConversationData discards the
											// whole bundle anyway, so partial entries never reach
											// the caller.
											bundle.Conversations.Add( conversation );

											ParseConversationData( jsonReader, conversation );
										}
									}
								}
							}
						}
					}

					// Runs once, after every conversation has been added, so it sees the finished
					// list.
					bundle.RebuildLookupTable();
					return bundle;
				}
				catch ( Exception e )
				{
					Debug.LogException( e );
					UIDebug.LogOnScreenWarning( "Failed to load Conversation bundle " + filename + ".", UIDebug.Department.None, 30 );
				}
			}
		}

		// Reached only after an exception was caught and logged.
		return new ConversationBundle();
	}

	/// <summary>
	/// Turns a GUID string into a Guid, returning Guid.Empty when the text is not in a GUID format.
	/// </summary>
	private static Guid ParseGuid( string guidString )
	{
		Guid result;
		try
		{
			// A JSON null gives a null string here, and the Guid constructor throws
			// ArgumentNullException for that, which this catch does not handle, so it reaches
			// LoadJson's handler.
			result = new Guid( guidString ); // will throw FormatException if no match
		}
		catch ( FormatException ) // couldn't match the string to a GUID, return empty GUID
		{
			return Guid.Empty;
		}
		return result;
	}


	/// <summary>
	/// Called with the reader on a conversation's StartObject; reads its properties until the
	/// matching EndObject.
	/// </summary>
	private static void ParseConversationData( JsonTextReader jsonReader, ConversationData data )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( IDTag.Equals( propertyName ) )
				{
					data.ID = ParseGuid( jsonReader.ReadAsString() );
				}
				else if ( FilenameTag.Equals( propertyName ) )
				{
					data.Filename = jsonReader.ReadAsString();
				}
				else if ( ConversationScriptNodeTag.Equals( propertyName ) )
				{
					// ParseScriptNode starts on this property name; its first Read lands on the
					// StartObject, which its loop passes over before reaching the script node's
					// properties.
					ParseScriptNode( jsonReader, data.ConversationScriptNode );
				}
				else if ( CharacterMappingsTag.Equals( propertyName ) )
				{
					data.CharacterMappings = ParseCharacterMappings( jsonReader );
				}
				else if ( NodesTag.Equals( propertyName ) )
				{
					// The recognized sub-parsers each consume their own nested array or object, so
					// the next EndObject seen by this loop closes the conversation itself.
					ParseNodes( jsonReader, data.Nodes );
				}
				else if ( ClassExtenderTag.Equals( propertyName ) )
				{
					ParseClassExtender( jsonReader, data.ClassExtender );
				}
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}


	/// <summary>
	/// Entered on the CharacterMappings property name; the first Read yields the StartArray, which
	/// matches neither branch and is skipped, so the list builds from the objects that follow.
	/// </summary>
	private static List<ConversationData.CharacterMapping> ParseCharacterMappings( JsonTextReader jsonReader )
	{
		List<ConversationData.CharacterMapping> characterMappings = new List<ConversationData.CharacterMapping>();

		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndArray )
			{
				break;
			}
			else if ( jsonReader.TokenType == JsonToken.StartObject )
			{
				characterMappings.Add( ParseCharacterMapping( jsonReader ) );
			}
		}

		return characterMappings;
	}


	/// <summary>
	/// Unknown properties are not skipped explicitly: their scalar values match neither branch and
	/// are read past on the next pass.
	/// </summary>
	private static ConversationData.CharacterMapping ParseCharacterMapping( JsonTextReader jsonReader )
	{
		ConversationData.CharacterMapping characterMapping = new ConversationData.CharacterMapping();

		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
			else if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( GuidTag.Equals( propertyName ) )
				{
					characterMapping.Guid = ParseGuid( jsonReader.ReadAsString() );
				}
				else if ( InstanceTagTag.Equals( propertyName ) )
				{
					characterMapping.InstanceTag = jsonReader.ReadAsString();
				}
			}
		}

		return characterMapping;
	}

	/// <summary>
	/// Only a JSON array is accepted; a null or any other value leaves the node list untouched.
	/// </summary>
	private static void ParseNodes( JsonTextReader jsonReader, List<FlowChartNode> nodes )
	{
		jsonReader.Read();
		if ( jsonReader.TokenType == JsonToken.StartArray )
		{
			while ( jsonReader.Read() )
			{
				if ( jsonReader.TokenType == JsonToken.EndArray )
				{
					break;
				}
				else if ( jsonReader.TokenType == JsonToken.StartObject )
				{
					ParseNode( jsonReader, nodes );
				}
			}
		}
	}

	/// <summary>
	/// Reads the token right after the node's StartObject, so the $type property must come first. A
	/// node whose type is not one of the five known tags is not added.
	/// </summary>
	private static void ParseNode( JsonTextReader jsonReader, List<FlowChartNode> nodes )
	{
		jsonReader.Read();
		if ( jsonReader.TokenType == JsonToken.PropertyName && TypeTag.Equals( jsonReader.Value as string ) )
		{
			string type = jsonReader.ReadAsString();
			if ( TalkNodeTag.Equals( type ) )
			{
				TalkNode node = new TalkNode();
				// Each per-type parser starts just after the $type value and stops on the node's
				// EndObject.
				ParseTalkNode( jsonReader, node );

				nodes.Add( node );
			}
			else if ( PlayerResponseNodeTag.Equals( type ) )
			{
				PlayerResponseNode node = new PlayerResponseNode();
				ParsePlayerResponseNode( jsonReader, node );

				nodes.Add( node );
			}
			else if ( ScriptNodeTag.Equals( type ) )
			{
				ScriptNode node = new ScriptNode();
				ParseScriptNode( jsonReader, node );

				nodes.Add( node );
			}
			else if ( TriggerConversationNodeTag.Equals( type ) )
			{
				TriggerConversationNode node = new TriggerConversationNode();
				ParseTriggerConversationNode( jsonReader, node );

				nodes.Add( node );
			}
			else if ( BankNodeTag.Equals( type ) )
			{
				BankNode node = new BankNode();
				ParseBankNode( jsonReader, node );

				nodes.Add( node );
			}
		}
	}

	/// <summary>
	/// Tries the shared dialogue-node properties first, then the talk-node ones; a name neither
	/// recognizes has its value read past.
	/// </summary>
	private static void ParseTalkNode( JsonTextReader jsonReader, TalkNode talkNode )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( ParseDialogueNodeProperty( jsonReader, propertyName, talkNode ) )
					continue;

				if ( ParseTalkNodeProperty( jsonReader, propertyName, talkNode ) )
					continue;

				// Reads exactly one token, which covers a scalar value; the loop then looks for
				// the next property name.
				jsonReader.Read(); // it's not a valid tag, so skip it
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Player response nodes have no type-specific fields here, so only dialogue-node properties
	/// are recognized.
	/// </summary>
	private static void ParsePlayerResponseNode( JsonTextReader jsonReader, PlayerResponseNode playerResponseNode )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( ParseDialogueNodeProperty( jsonReader, propertyName, playerResponseNode ) )
					continue;

				jsonReader.Read(); // it's not a valid tag, so skip it
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Also used for the conversation-level script node, where the reader starts on the property
	/// name rather than inside the object.
	/// </summary>
	private static void ParseScriptNode( JsonTextReader jsonReader, ScriptNode scriptNode )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( ParseDialogueNodeProperty( jsonReader, propertyName, scriptNode ) )
					continue;

				if ( ParseScriptNodeProperty( jsonReader, propertyName, scriptNode ) )
					continue;

				jsonReader.Read(); // it's not a valid tag, so skip it
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}

	private static void ParseTriggerConversationNode( JsonTextReader jsonReader, TriggerConversationNode triggerConversationNode )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( ParseDialogueNodeProperty( jsonReader, propertyName, triggerConversationNode ) )
					continue;

				if ( ParseTriggerConversationNodeProperty( jsonReader, propertyName, triggerConversationNode ) )
					continue;

				jsonReader.Read(); // it's not a valid tag, so skip it
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Bank nodes are not dialogue nodes, so they go straight to ParseNodeProperty and have their
	/// own Persistence handling in ParseBankNodeProperty.
	/// </summary>
	private static void ParseBankNode( JsonTextReader jsonReader, BankNode bankNode )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				string propertyName = jsonReader.Value as string;

				if ( ParseNodeProperty( jsonReader, propertyName, bankNode ) )
					continue;

				if ( ParseBankNodeProperty( jsonReader, propertyName, bankNode ) )
					continue;

				jsonReader.Read(); // it's not a valid tag, so skip it
			}
			else if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Handles the fields shared by all flowchart nodes. Returning true tells the caller that the
	/// property's value has already been consumed.
	/// </summary>
	private static bool ParseNodeProperty( JsonTextReader jsonReader, string propertyName, FlowChartNode node )
	{
		if ( NodeIDTag.Equals( propertyName ) )
		{
			// ReadAsInt32 returns a nullable int, so a JSON null here makes Value throw
			// InvalidOperationException, which ends the whole load.
			node.NodeID = jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( ContainerNodeIDTag.Equals( propertyName ) )
		{
			node.ContainerNodeID = jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( LinksTag.Equals( propertyName ) )
		{
			ParseLinks( jsonReader, node.Links );
			return true;
		}
		else if ( ConditionalsTag.Equals( propertyName ) )
		{
			// The reader is on the property name when ParseConditional and ParseScript take over;
			// how far they advance it is decided there.
			node.Conditionals = Onyx.GameDataObject.ParseConditional( jsonReader );
			return true;
		}
		else if ( OnEnterScriptsTag.Equals( propertyName ) )
		{
			node.OnEnterScripts = Onyx.GameDataObject.ParseScript( jsonReader );
			return true;
		}
		else if ( OnExitScriptsTag.Equals( propertyName ) )
		{
			node.OnExitScripts = Onyx.GameDataObject.ParseScript( jsonReader );
			return true;
		}
		else if ( OnUpdateScriptsTag.Equals( propertyName ) )
		{
			node.OnUpdateScripts = Onyx.GameDataObject.ParseScript( jsonReader );
			return true;
		}
		else if ( ClassExtenderTag.Equals( propertyName ) )
		{
			ParseClassExtender( jsonReader, node.ClassExtender );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Delegates to ParseNodeProperty first, so the base node fields win over any same-named
	/// dialogue field.
	/// </summary>
	private static bool ParseDialogueNodeProperty( JsonTextReader jsonReader, string propertyName, DialogueNode node )
	{
		if ( ParseNodeProperty( jsonReader, propertyName, node ) )
			return true;

		if ( NotSkippableTag.Equals( propertyName ) )
		{
			// Boolean.Parse accepts "true" or "false" in any letter case and throws on any other
			// text or on null.
			node.NotSkippable = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( IsQuestionNodeTag.Equals( propertyName ) )
		{
			node.IsQuestionNode = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( HideSpeakerTag.Equals( propertyName ) )
		{
			node.HideSpeaker = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( IsTempTextTag.Equals( propertyName ) )
		{
			node.IsTempText = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( PlayVOAs3DSoundTag.Equals( propertyName ) )
		{
			node.PlayVOAs3DSound = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( PlayTypeTag.Equals( propertyName ) )
		{
			// The enum casts do not check range, so an integer with no matching member is stored
			// as is.
			node.PlayType = (PlayType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( PersistenceTag.Equals( propertyName ) )
		{
			node.Persistence = (PersistenceType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( DisplayTypeTag.Equals( propertyName ) )
		{
			node.DisplayType = (DisplayType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( VOPositioningTag.Equals( propertyName ) )
		{
			node.VOPositioning = (VOPositioningType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( NoPlayRandomWeightTag.Equals( propertyName ) )
		{
			// Stored as the same 32 bits reinterpreted as unsigned: -1 becomes 4294967295 and 5
			// stays 5, and unchecked keeps the cast from throwing in a checked build.
			node.NoPlayRandomWeight = unchecked( (UInt32)jsonReader.ReadAsInt32().Value );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only tried after ParseDialogueNodeProperty returns false, so these names are looked up last.
	/// </summary>
	private static bool ParseTalkNodeProperty( JsonTextReader jsonReader, string propertyName, TalkNode node )
	{
		if ( SpeakerGuidTag.Equals( propertyName ) )
		{
			node.SpeakerGuid = ParseGuid( jsonReader.ReadAsString() );
			return true;
		}
		else if ( ListenerGuidTag.Equals( propertyName ) )
		{
			node.ListenerGuid = ParseGuid( jsonReader.ReadAsString() );
			return true;
		}
		else if ( ExternalVOTag.Equals( propertyName ) )
		{
			node.ExternalVO = jsonReader.ReadAsString();
			return true;
		}
		else if ( HasVOTag.Equals( propertyName ) )
		{
			node.HasVO = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		return false;
	}

	private static bool ParseScriptNodeProperty( JsonTextReader jsonReader, string propertyName, ScriptNode node )
	{
		if ( RequiresValidChildNodeTag.Equals( propertyName ) )
		{
			node.RequiresValidChildNode = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		return false;
	}

	/// <summary>
	/// StartNodeID is read as a plain integer; it is not checked against the target conversation's
	/// nodes.
	/// </summary>
	private static bool ParseTriggerConversationNodeProperty( JsonTextReader jsonReader, string propertyName, TriggerConversationNode node )
	{
		if ( ConversationGuidTag.Equals( propertyName ) )
		{
			node.ConversationGuid = ParseGuid( jsonReader.ReadAsString() );
			return true;
		}
		else if ( StartNodeIDTag.Equals( propertyName ) )
		{
			node.StartNodeID = jsonReader.ReadAsInt32().Value;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The Persistence entry here matters because bank nodes skip the dialogue-node parser that
	/// otherwise handles it.
	/// </summary>
	private static bool ParseBankNodeProperty( JsonTextReader jsonReader, string propertyName, BankNode node )
	{
		if ( BankNodePlayTypeTag.Equals( propertyName ) )
		{
			node.BankNodePlayType = (BankNodePlayType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( PersistenceTag.Equals( propertyName ) )
		{
			node.Persistence = (PersistenceType)jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( ChildNodeIDsTag.Equals( propertyName ) )
		{
			// The first Read lands on the StartArray, which is ignored; integer tokens are
			// appended until the EndArray.
			while ( jsonReader.Read() )
			{
				if ( jsonReader.TokenType == JsonToken.EndArray )
				{
					break;
				}
				else if ( jsonReader.TokenType == JsonToken.Integer )
				{
					// Json.NET stores JSON integers as Int64, so the value is unboxed as Int64
					// before narrowing; values outside the int range wrap rather than throw.
					int childNodeID = (int)(Int64)jsonReader.Value;
					node.ChildNodeIDs.Add( childNodeID );
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads until the first EndObject, which closes the extender object because nothing inside it
	/// except the ExtendedProperties array is nested.
	/// </summary>
	private static void ParseClassExtender( JsonTextReader jsonReader, ClassExtender classExtender )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndObject )
				return;

			// Compares the current token's value for every token type, so a string value equal to
			// ExtendedProperties would also match.
			if ( ExtendedPropertiesTag.Equals( jsonReader.Value as string ) )
			{
				jsonReader.Read();

				if ( jsonReader.TokenType == JsonToken.StartArray )
				{
					List<string> extendedProperties = new List<string>();

					while ( jsonReader.Read() )
					{
						if ( jsonReader.TokenType == JsonToken.EndArray )
						{
							break;
						}
						else if ( jsonReader.TokenType == JsonToken.String )
						{
							string propertyValue = jsonReader.Value as string;
							// Null and empty strings are dropped: ["A", "", "B"] yields a
							// two-element array of "A" and "B".
							if ( !String.IsNullOrEmpty( propertyValue ) )
							{
								extendedProperties.Add( propertyValue );
							}
						}
					}

					// An empty JSON array still replaces the current value with a zero-length
					// array.
					classExtender.ExtendedProperties = extendedProperties.ToArray();
				}
			}
		}
	}

	/// <summary>
	/// Like ParseNodes, only an array is accepted; any other value leaves the link list unchanged.
	/// </summary>
	private static void ParseLinks( JsonTextReader jsonReader, List<FlowChartLink> links )
	{
		jsonReader.Read();
		if ( jsonReader.TokenType == JsonToken.StartArray )
		{
			while ( jsonReader.Read() )
			{
				if ( jsonReader.TokenType == JsonToken.EndArray )
				{
					break;
				}
				else if ( jsonReader.TokenType == JsonToken.StartObject )
				{
					ParseLink( jsonReader, links );
				}
			}
		}
	}

	/// <summary>
	/// Follows the same rule as ParseNode: $type must be the link's first property, and an unknown
	/// type adds no link.
	/// </summary>
	private static void ParseLink( JsonTextReader jsonReader, List<FlowChartLink> links )
	{
		jsonReader.Read();
		if ( jsonReader.TokenType == JsonToken.PropertyName && TypeTag.Equals( jsonReader.Value as string ) )
		{
			string type = jsonReader.ReadAsString();
			if ( DialogueLinkTag.Equals( type ) )
			{
				DialogueLink link = new DialogueLink();
				ParseDialogueLink( jsonReader, link );

				links.Add( link );
			}
			else if ( QuestLinkTag.Equals( type ) )
			{
				QuestLink link = new QuestLink();
				ParseQuestLink( jsonReader, link );

				links.Add( link );
			}
			else if ( ChatterLinkTag.Equals( type ) )
			{
				ChatterLink link = new ChatterLink();
				ParseChatterLink( jsonReader, link );

				links.Add( link );
			}
		}
	}

	/// <summary>
	/// Each property name goes to ParseDialogueLinkProperty; the bool result is ignored, and an
	/// unused scalar value is read past on the next pass.
	/// </summary>
	private static void ParseDialogueLink( JsonTextReader jsonReader, DialogueLink link )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
			else if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				ParseDialogueLinkProperty( jsonReader, jsonReader.Value as string, link );
			}
		}
	}

	private static void ParseQuestLink( JsonTextReader jsonReader, QuestLink link )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
			else if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				ParseQuestLinkProperty( jsonReader, jsonReader.Value as string, link );
			}
		}
	}

	private static void ParseChatterLink( JsonTextReader jsonReader, ChatterLink link )
	{
		while ( jsonReader.Read() )
		{
			if ( jsonReader.TokenType == JsonToken.EndObject )
			{
				break;
			}
			else if ( jsonReader.TokenType == JsonToken.PropertyName )
			{
				ParseChatterLinkProperty( jsonReader, jsonReader.Value as string, link );
			}
		}
	}

	/// <summary>
	/// Covers the fields shared by every link type; FromNodeID and ToNodeID are taken as written
	/// and not checked against the node list.
	/// </summary>
	private static bool ParseLinkProperty( JsonTextReader jsonReader, string propertyName, FlowChartLink link )
	{
		if ( FromNodeIDTag.Equals( propertyName ) )
		{
			link.FromNodeID = jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( ToNodeIDTag.Equals( propertyName ) )
		{
			link.ToNodeID = jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( PointsToGhostTag.Equals( propertyName ) )
		{
			link.PointsToGhost = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( ConditionalsTag.Equals( propertyName ) )
		{
			link.Conditionals = Onyx.GameDataObject.ParseConditional( jsonReader );
			return true;
		}
		else if ( ClassExtenderTag.Equals( propertyName ) )
		{
			ParseClassExtender( jsonReader, link.ClassExtender );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries the shared link fields first, then the dialogue-link ones.
	/// </summary>
	private static bool ParseDialogueLinkProperty( JsonTextReader jsonReader, string propertyName, DialogueLink link )
	{
		if ( ParseLinkProperty( jsonReader, propertyName, link ) )
			return true;

		if ( RandomWeightTag.Equals( propertyName ) )
		{
			link.RandomWeight = jsonReader.ReadAsInt32().Value;
			return true;
		}
		else if ( PlayQuestionNodeVOTag.Equals( propertyName ) )
		{
			link.PlayQuestionNodeVO = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( QuestionNodeTextDisplayTag.Equals( propertyName ) )
		{
			// The cast does not check range; an integer with no matching member is kept as is.
			link.QuestionNodeTextDisplay = (DialogueLink.QuestionNodeDisplayType)jsonReader.ReadAsInt32().Value;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Quest links add two objective flags, each parsed with Boolean.Parse.
	/// </summary>
	private static bool ParseQuestLinkProperty( JsonTextReader jsonReader, string propertyName, QuestLink link )
	{
		if ( ParseLinkProperty( jsonReader, propertyName, link ) )
			return true;

		if ( RequiredToExitObjectiveTag.Equals( propertyName ) )
		{
			link.RequiredToExitObjective = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		else if ( FailObjectiveTag.Equals( propertyName ) )
		{
			link.FailObjective = Boolean.Parse( jsonReader.ReadAsString() );
			return true;
		}
		return false;
	}

	/// <summary>
	/// Chatter links share RandomWeight with dialogue links but have no question-node fields.
	/// </summary>
	private static bool ParseChatterLinkProperty( JsonTextReader jsonReader, string propertyName, ChatterLink link )
	{
		if ( ParseLinkProperty( jsonReader, propertyName, link ) )
			return true;

		if ( RandomWeightTag.Equals( propertyName ) )
		{
			link.RandomWeight = jsonReader.ReadAsInt32().Value;
			return true;
		}
		return false;
	}
}
