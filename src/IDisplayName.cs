/// <summary>
/// Provides a generic interface for any object used to display text for the local name of an object.
/// </summary>
public interface IDisplayName
{
	string GetName(Game.GameData.Gender gender);
}

/// Provides helper methods for IDisplayName
public static class IDisplayNameUtilities
{
	/// <summary>
	/// Static form of the gender-less GetName, usable as a delegate.
	/// </summary>
	public static string GetNameLambda ( IDisplayName obj )
	{
		return obj.GetName();
	}

	/// <summary>
	/// Callers without a gender get the Neuter form.
	/// </summary>
	public static string GetName(this IDisplayName obj)
	{
		return obj.GetName( Game.GameData.Gender.Neuter );
	}
}
