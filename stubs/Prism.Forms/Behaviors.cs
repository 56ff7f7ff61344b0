// Stands in for the Prism.Behaviors namespace (Prism for Xamarin.Forms): a page imports it and uses nothing from it, and C# needs the namespace to exist.
namespace Prism.Behaviors
{
    internal static class NamespaceAnchor
    {
    }
}
