/*
 * Kinds of serialized property, from Simple values to collections, arrays, Null and Reference.
 */
namespace Polenter.Serialization.Core
{
	public enum PropertyArt
	{
		Unknown,
		Simple,
		Complex,
		Collection,
		Dictionary,
		SingleDimensionalArray,
		MultiDimensionalArray,
		Null,
		Reference
	}
}
