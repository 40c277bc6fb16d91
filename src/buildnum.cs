/*
 * The number the build server stamps on a build; a build made outside it carries 0.
 */
public static class buildnum
{
    public const int BUILD_NUMBER = 0;
}
