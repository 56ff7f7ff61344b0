// Stand-in for Plugin.CurrentActivity (Android current activity): the code only names the namespace in a using.
namespace Plugin.CurrentActivity
{
    internal static class CurrentActivityNamespace
    {
    }
}
