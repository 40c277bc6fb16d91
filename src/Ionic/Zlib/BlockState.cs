/*
 * Results of a deflate block step: NeedMore, BlockDone, FinishStarted or FinishDone.
 */
namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}
}
