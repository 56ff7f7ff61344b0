/*
 * Resolves the platform's IApp implementation through Xamarin.Forms DependencyService and returns
 * its TLS-compatibility answer.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Interfaces
{
    public class AppBuild
    {
        public static bool IsTlsCompatable()
        {
            var app = DependencyService.Get<IApp>();
            return app.IsTlsCompatible();
        }

    }

}
