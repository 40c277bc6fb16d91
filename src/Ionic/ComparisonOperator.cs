/*
 * Comparison operators whose Description attributes hold their symbols, such as ">=" for
 * GreaterThanOrEqualTo and "!=" for NotEqualTo.
 */
using System.ComponentModel;
namespace Ionic
{
	internal enum ComparisonOperator
	{
		[Description(">")]
		GreaterThan,
		[Description(">=")]
		GreaterThanOrEqualTo,
		[Description("<")]
		LesserThan,
		[Description("<=")]
		LesserThanOrEqualTo,
		[Description("=")]
		EqualTo,
		[Description("!=")]
		NotEqualTo
	}
}
