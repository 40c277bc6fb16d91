/// <summary>
/// Derives from AreaMapVisibility without adding or overriding any member.
/// </summary>
public class AreaMapVisibilityInverted : AreaMapVisibility
{
}
