// Stand-in for the ObjectPooling namespace, which some scripts import and use nothing from.
namespace ObjectPooling
{
    internal static class Placeholder
    {
    }
}
