/*
 * Marks a method as a preference script, passing its name and path straight to ScriptAttribute.
 */
using System;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
	public sealed class PreferenceScriptAttribute : ScriptAttribute
	{
		public PreferenceScriptAttribute(string name, string path) : base(name, path)
		{
		}
	}
}
