/*
 * Thrown when a game data bundle's JSON is not in the expected shape.
 */
using System;

namespace Onyx
{
	public class GameDataBundleLoadException : Exception
	{
		public GameDataBundleLoadException(string message)
			: base(message)
		{
		}
	}
}
