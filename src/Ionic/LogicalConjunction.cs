/*
 * Logical joins NONE, AND, OR and XOR, with NONE as the zero default.
 */
namespace Ionic
{
	internal enum LogicalConjunction
	{
		NONE,
		AND,
		OR,
		XOR
	}
}
