// Stands in for the maker's OEIFormats.GlobalScripts and .GlobalVariables: named script lists, expressions and preferences shared by all data, and the global variable set.
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;

namespace OEIFormats.GlobalScripts
{
	/// <summary>Common part of the three global kinds: ID, name and package.</summary>
	public abstract class GlobalData : IDataObject
	{
		public Guid ID { get; set; }
		public string Name { get; set; } = string.Empty;
		public uint Package { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>A list of script calls run together.</summary>
	public class GlobalScriptData : GlobalData
	{
		public List<ScriptCall> ScriptCalls { get; set; } = new List<ScriptCall>();

		public static GlobalScriptData Load(string filename)
		{
			return FormatJson.Load<GlobalScriptData>(filename);
		}
	}

	/// <summary>A conditional expression any data can call by ID.</summary>
	public class GlobalExpressionData : GlobalData
	{
		public ConditionalExpression Expression { get; set; } = new ConditionalExpression();

		public static GlobalExpressionData Load(string filename)
		{
			return FormatJson.Load<GlobalExpressionData>(filename);
		}
	}

	/// <summary>A list of AI targeting preference calls.</summary>
	public class GlobalPreferenceData : GlobalData
	{
		public List<ScriptCall> Preferences { get; set; } = new List<ScriptCall>();

		public static GlobalPreferenceData Load(string filename)
		{
			return FormatJson.Load<GlobalPreferenceData>(filename);
		}
	}
}

namespace OEIFormats.GlobalVariables
{
	public class GlobalVariablesData
	{
		/// <summary>One global variable: its tag and the value a new game starts with.</summary>
		public class GlobalVariable
		{
			public string Tag { get; set; } = string.Empty;
			public int InitialValue { get; set; }
		}

		public List<GlobalVariable> GlobalVariables { get; set; } = new List<GlobalVariable>();
	}
}
