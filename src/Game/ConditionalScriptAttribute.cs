/*
 * Marks a method as a conditional script, passing its name and folder straight to ScriptAttribute.
 */
using System;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
	public sealed class ConditionalScriptAttribute : ScriptAttribute
	{
		public ConditionalScriptAttribute(string name, string scriptFolder) : base(name, scriptFolder)
		{
		}
	}
}
