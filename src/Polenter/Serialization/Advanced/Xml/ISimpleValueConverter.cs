/*
 * Converts simple values to strings and back to a requested Type.
 */
using System;
namespace Polenter.Serialization.Advanced.Xml
{
	public interface ISimpleValueConverter
	{
		string ConvertToString(object value);

		object ConvertFromString(string text, Type type);
	}
}
