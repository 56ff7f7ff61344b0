// Stand-in for Prism.Unity.Forms: the namespace the core names in a using.
namespace Prism.Unity.Forms
{
    internal static class FormsNamespace { }
}
