/*
 * Declares an empty class for the Windows platform with no members.
 */
namespace DevOpt.Platforms.Windows
{
    public class PlatformClass1
    {
    }
}
