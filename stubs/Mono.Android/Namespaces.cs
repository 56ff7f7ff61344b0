// Stand-in for Android.Runtime and Android.Graphics (Mono.Android): named by usings only; nothing in them is called.
namespace Android.Runtime
{
    internal static class NamespaceMarker
    {
    }
}

namespace Android.Graphics
{
    internal static class NamespaceMarker
    {
    }
}
