/*
 * Exception that records the name of a variable read before it was assigned.
 */
using System;

namespace Game
{
    public class UnassignedBatchVariableException : Exception
    {
        public readonly string Variable;

        public UnassignedBatchVariableException(string variable)
        {
            this.Variable = variable;
        }

        /// <summary>
        /// Built on each access from the stored name, so the text always matches Variable.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Access to unassigned variable '" + Variable + "'.";
            }
        }
    }
}
