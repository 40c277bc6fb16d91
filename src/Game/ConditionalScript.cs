/*
 * Stores one serialized condition and turns it into a flow-chart ConditionalCall by copying its
 * operator, negation flag, function name and parameters.
 */
using OEIFormats.FlowCharts;
using System;
using System.Collections.Generic;

namespace Game {
	[Serializable]
	public class ConditionalScript : OEIParameterizedCallData {
		public string Function;
		public bool Not;
		public List<string> Parameters = new List<string>();
		public LogicalOperator Op = LogicalOperator.And;
		// As a data script: the conditional guarding Scripts, and the scripts it runs.
		public ConditionalExpression Conditional = new ConditionalExpression();
		public List<ScriptCall> Scripts = new List<ScriptCall>();

		/// <summary>
		/// These expose Parameters and Function under the member names used by
		/// OEIParameterizedCallData.
		/// </summary>
		public List<string> ParameterData { get { return Parameters; } }
		public string FullName { get { return Function; } }

		public ConditionalCall ToConditionalCall() {
			ConditionalCall cc = new ConditionalCall();
			cc.Operator = Op;
			cc.Not = Not;
			cc.Data.FullName = Function;
			cc.Data.Parameters = Parameters;

			return cc;
		}
	}
}
