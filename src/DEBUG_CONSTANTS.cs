/// <summary>
/// Holds one static flag, which stays false until something sets it.
/// </summary>
public static class DEBUG_CONSTANTS
{
    public static bool LOAD_ASSETS_DIRECTLY;
}
