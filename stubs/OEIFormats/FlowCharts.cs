// Stands in for the maker's OEIFormats.FlowCharts: the flow-chart data model (nodes, links, conditional expressions, script calls).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OEIFormats.FlowCharts
{
	public enum LogicalOperator
	{
		And,
		Or
	}

	/// <summary>How a node with several outgoing links picks one (Optional: first valid).</summary>
	public enum PlayType
	{
		Optional,
		Random,
		Cycle,
		CycleRandom,
		CycleLimited
	}

	public enum PersistenceType
	{
		None,
		OncePerConversation,
		Permanent
	}

	public enum BankNodePlayType
	{
		PlayFirst,
		PlayAll
	}

	/// <summary>One function call by name: "Void Name(Type1, Type2)" and its parameters as text.</summary>
	public class ScriptCallData
	{
		public string FullName { get; set; } = string.Empty;
		public List<string> Parameters { get; set; } = new List<string>();

		/// <summary>Key of the called function in the script tables (the hash of its full name).</summary>
		[JsonIgnore]
		public int FunctionHash
		{
			get { return (FullName ?? string.Empty).GetHashCode(); }
		}

		/// <summary>Equal for calls of the same function with the same parameters.</summary>
		[JsonIgnore]
		public int ParameterHash
		{
			get
			{
				HashCode hash = new HashCode();
				hash.Add(FullName ?? string.Empty);
				foreach (string parameter in Parameters)
					hash.Add(parameter ?? string.Empty);
				return hash.ToHashCode();
			}
		}

		public ScriptCallData Clone()
		{
			return new ScriptCallData { FullName = FullName, Parameters = new List<string>(Parameters) };
		}

		public override string ToString()
		{
			return FullName + "(" + string.Join(", ", Parameters) + ")";
		}
	}

	/// <summary>A script to run, guarded by its own conditional.</summary>
	public class ScriptCall
	{
		public ScriptCallData Data { get; set; } = new ScriptCallData();
		public ConditionalExpression Conditional { get; set; } = new ConditionalExpression();

		public override string ToString()
		{
			return Data.ToString();
		}
	}

	/// <summary>A part of a conditional expression; Operator joins it to the part after it.</summary>
	public abstract class ExpressionComponent : ICloneable
	{
		public LogicalOperator Operator { get; set; }

		/// <summary>A deep copy: changing the copy's calls leaves this one as it was.</summary>
		public abstract object Clone();
	}

	/// <summary>One conditional function call, negated when Not is set.</summary>
	public class ConditionalCall : ExpressionComponent
	{
		public bool Not { get; set; }
		public ScriptCallData Data { get; set; } = new ScriptCallData();

		public override object Clone()
		{
			return new ConditionalCall { Operator = Operator, Not = Not, Data = Data.Clone() };
		}

		public override string ToString()
		{
			return (Not ? "!" : string.Empty) + Data;
		}
	}

	/// <summary>A bracketed list of calls and sub-expressions joined by their operators.</summary>
	public class ConditionalExpression : ExpressionComponent
	{
		public List<ExpressionComponent> Components { get; set; } = new List<ExpressionComponent>();

		public override object Clone()
		{
			ConditionalExpression copy = new ConditionalExpression { Operator = Operator };
			foreach (ExpressionComponent component in Components)
				copy.Components.Add(component == null ? null : (ExpressionComponent)component.Clone());
			return copy;
		}

		/// <summary>Whether a call with this full name appears anywhere in the expression.</summary>
		public bool HasConditional(string fullName)
		{
			foreach (ExpressionComponent component in Components)
			{
				if (component is ConditionalCall call && call.Data.FullName == fullName)
					return true;
				if (component is ConditionalExpression expression && expression.HasConditional(fullName))
					return true;
			}
			return false;
		}

		/// <summary>Adds the call data of every conditional call of this expression and its sub-expressions, in order.</summary>
		public void GetAllScriptCalls(List<ScriptCallData> calls)
		{
			foreach (ExpressionComponent component in Components)
			{
				if (component is ConditionalCall call)
					calls.Add(call.Data);
				else if (component is ConditionalExpression expression)
					expression.GetAllScriptCalls(calls);
			}
		}
	}

	/// <summary>Designer-added properties of a node or link, each "Name=Value".</summary>
	public class ClassExtender
	{
		public string[] ExtendedProperties { get; set; } = new string[0];

		public string GetExtendedPropertyValue(string name)
		{
			foreach (string property in ExtendedProperties)
			{
				int split = property.IndexOf('=');
				if (split > 0 && string.Equals(property.Substring(0, split).Trim(), name, StringComparison.OrdinalIgnoreCase))
					return property.Substring(split + 1).Trim();
			}
			return string.Empty;
		}
	}

	public abstract class FlowChartLink
	{
		public int FromNodeID { get; set; }
		public int ToNodeID { get; set; }
		public bool PointsToGhost { get; set; }
		public ConditionalExpression Conditionals { get; set; } = new ConditionalExpression();
		public ClassExtender ClassExtender { get; set; } = new ClassExtender();

		protected FlowChartLink()
		{
		}

		protected FlowChartLink(int fromNodeID, int toNodeID)
		{
			FromNodeID = fromNodeID;
			ToNodeID = toNodeID;
		}
	}

	public abstract class FlowChartNode
	{
		public int NodeID { get; set; }
		/// <summary>The node that holds this one (a bank), or -1.</summary>
		public int ContainerNodeID { get; set; } = -1;
		public List<FlowChartLink> Links { get; set; } = new List<FlowChartLink>();
		public ConditionalExpression Conditionals { get; set; } = new ConditionalExpression();
		public List<ScriptCall> OnEnterScripts { get; set; } = new List<ScriptCall>();
		public List<ScriptCall> OnExitScripts { get; set; } = new List<ScriptCall>();
		public List<ScriptCall> OnUpdateScripts { get; set; } = new List<ScriptCall>();
		public ClassExtender ClassExtender { get; set; } = new ClassExtender();

		/// <summary>Whether the node sits inside a bank.</summary>
		[JsonIgnore]
		public bool IsInContainer
		{
			get { return ContainerNodeID >= 0; }
		}

		/// <summary>Whether the node's conditionals call the function with this full name.</summary>
		public bool HasConditional(string fullName)
		{
			return Conditionals != null && Conditionals.HasConditional(fullName);
		}

		/// <summary>Whether the node's enter, update or exit scripts call the function with this full name.</summary>
		public bool HasScript(string fullName)
		{
			foreach (List<ScriptCall> scripts in new[] { OnEnterScripts, OnUpdateScripts, OnExitScripts })
			{
				if (scripts == null)
					continue;
				foreach (ScriptCall script in scripts)
				{
					if (script.Data.FullName == fullName)
						return true;
				}
			}
			return false;
		}

		/// <summary>Who speaks this node; Guid.Empty for nodes without a speaker.</summary>
		public virtual Guid GetSpeakerGuid()
		{
			return Guid.Empty;
		}

		public virtual Guid GetListenerGuid()
		{
			return Guid.Empty;
		}

		public override string ToString()
		{
			return GetType().Name + " " + NodeID;
		}
	}

	/// <summary>A node that holds other nodes (ChildNodeIDs) and plays the first valid one or all of them.</summary>
	public class BankNode : FlowChartNode
	{
		public BankNodePlayType BankNodePlayType { get; set; }
		public PersistenceType Persistence { get; set; }
		public List<int> ChildNodeIDs { get; set; } = new List<int>();
	}

	/// <summary>What every flow-chart file has: its ID, file name, package and nodes.</summary>
	public abstract class FlowChartData : IDataObject
	{
		public Guid ID { get; set; }
		public string Filename { get; set; } = string.Empty;
		public uint Package { get; set; }
		public List<FlowChartNode> Nodes { get; set; } = new List<FlowChartNode>();

		public FlowChartNode GetNodeByID(int nodeID)
		{
			for (int i = 0; i < Nodes.Count; i++)
			{
				if (Nodes[i].NodeID == nodeID)
					return Nodes[i];
			}
			return null;
		}

		public override string ToString()
		{
			return string.IsNullOrEmpty(Filename) ? ID.ToString() : System.IO.Path.GetFileNameWithoutExtension(Filename);
		}
	}
}

namespace OEIFormats.Tools
{
	/// <summary>Whether one conditional call of an expression passed, for the script debugger.</summary>
	public class ConditionStatus
	{
		public OEIFormats.FlowCharts.ConditionalCall Call { get; set; }
		public bool IsMet { get; set; }
		/// <summary>Set when the call guards a script, named by ScriptFunctionName.</summary>
		public bool IsScriptConditional { get; set; }
		public string ScriptFunctionName { get; set; }

		public ConditionStatus(OEIFormats.FlowCharts.ConditionalCall call, bool isMet)
		{
			Call = call;
			IsMet = isMet;
		}
	}
}
