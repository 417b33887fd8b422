// Phone-platform stand-in: the start example goes here (placeholder until the app builds).
namespace Phone;

static class Program
{
    static void Main()
    {
    }
}
