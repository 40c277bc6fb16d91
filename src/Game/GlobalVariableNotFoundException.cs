/*
 * Exception that stores the missing global variable's name and puts it into its fixed "does not
 * exist" message.
 */
using System;

namespace Game
{
    public class GlobalVariableNotFoundException : Exception
	{
		public readonly string VariableName;

		public GlobalVariableNotFoundException(string name)
		{
			this.VariableName = name;
		}

		public override string Message
		{
			get
			{
				return "Global Variable '" + this.VariableName + "' does not exist.";
			}
		}
	}
}
