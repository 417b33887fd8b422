/*
 * Declares an empty public class with no members.
 */
namespace GarnoNo
{
    public class PlatformClass1
    {
    }
}
