/*
 * Call descriptor: a full name plus its string parameters as a list.
 */
using System.Collections.Generic;

namespace Game
{
	public interface OEIParameterizedCallData
	{
		string FullName { get; }

		List<string> ParameterData { get; }
	}
}
