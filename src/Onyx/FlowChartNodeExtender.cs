/*
 * Extension methods that search a flow chart node's conditionals, or its enter, update or exit
 * script lists, for the first call whose FullName equals the given signature, and return null when
 * none matches.
 */
using System.Collections.Generic;
using OEIFormats.FlowCharts;

namespace Onyx
{
    public static class FlowChartNodeExtender
    {
        #region Extention functions
        public static ConditionalCall GetFirstConditionalOfType(this FlowChartNode node, string signature)
        {
            foreach (ExpressionComponent conditional in node.Conditionals.Components)
            {
                ConditionalCall call = conditional as ConditionalCall;
                // Components of other expression types are skipped, and only ConditionalCall
                // entries are compared.
                if (call != null && call.Data.FullName == signature)
                {
                    return call;
                }
            }
            return null;
        }

        public static ScriptCall GetFirstOnEnterScriptOfType(this FlowChartNode node, string signature)
        {
            return GetFirstScriptOfType(node, node.OnEnterScripts, signature);
        }

        public static ScriptCall GetFirstOnUpdateScriptOfType(this FlowChartNode node, string signature)
        {
            return GetFirstScriptOfType(node, node.OnUpdateScripts, signature);
        }

        public static ScriptCall GetFirstOnExitScriptOfType(this FlowChartNode node, string signature)
        {
            return GetFirstScriptOfType(node, node.OnExitScripts, signature);
        }

        #endregion

        #region Private functions
        /// <summary>
        /// Shared linear scan over the given list; the comparison is exact ordinal string equality,
        /// and list order decides which of several matching calls is returned.
        /// </summary>
        private static ScriptCall GetFirstScriptOfType(this FlowChartNode node, List<ScriptCall> scriptCalls, string signature)
        {
            foreach (ScriptCall script in scriptCalls)
            {
                if (script.Data.FullName == signature)
                {
                    return script;
                }
            }
            return null;
        }

        #endregion
    }
}
