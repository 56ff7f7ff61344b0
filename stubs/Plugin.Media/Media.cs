// Stand-in for Plugin.Media (camera and photo picker): the code only names the namespace in a using.
namespace Plugin.Media
{
    internal static class MediaNamespace
    {
    }
}
