/*
 * Thrown when an argument is null or is the Empty object that stands in for "no data".
 */
using System;

namespace Onyx
{
	public class ArgumentNullOrEmptyException : ArgumentException
	{
		public ArgumentNullOrEmptyException(string paramName)
			: base("Value cannot be null or empty.", paramName)
		{
		}
	}
}
