/*
 * Base attribute that marks a method as a script with a name and a path, both fixed at
 * construction.
 */
using System;

namespace Game
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
	public class ScriptAttribute : Attribute
	{
		public ScriptAttribute(string name, string path)
		{
			this.Name = name;
			this.Path = path;
		}
		
		public string Name { get; private set; }
		
		public string Path { get; private set; }
	}
}
