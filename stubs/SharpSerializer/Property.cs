// Stands in for SharpSerializer's Polenter.Serialization.Core.Property, the base of the serialized-property family that the interfaces in src/Polenter pass around.
namespace Polenter.Serialization.Core
{
	public abstract class Property
	{
	}
}
