/*
 * Marks a class whose members are saved automatically, and which of them the serializer takes in.
 */
using System;

namespace Game.Serialization
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
	public sealed class AutoSerializeAttribute : Attribute
	{
		public readonly AutoBinSerializer.OptInMemberInclusion Inclusion;

		public AutoSerializeAttribute(AutoBinSerializer.OptInMemberInclusion inclusion)
		{
			Inclusion = inclusion;
		}
	}
}
