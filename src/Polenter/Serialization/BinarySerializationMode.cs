/*
 * Binary serialization layouts: SizeOptimized (0) or Burst (1).
 */
namespace Polenter.Serialization
{
	public enum BinarySerializationMode
	{
		SizeOptimized,
		Burst
	}
}
