/*
 * Settings of the automatic binary serializer: which members of a marked class it includes.
 */
namespace Game
{
	public static class AutoBinSerializer
	{
		public enum OptInMemberInclusion
		{
			/// <summary>Only the members of the marked class itself.</summary>
			Self,
			/// <summary>The members of the marked class and of its base classes.</summary>
			SelfAndBase,
		}
	}
}
