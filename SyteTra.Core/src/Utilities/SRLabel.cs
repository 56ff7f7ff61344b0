/*
 * A Label subclass that adds nothing beyond an empty constructor.
 */
namespace SyteTra.Core.Utilities
{
    public class SRLabel : Xamarin.Forms.Label
    {
        public SRLabel()
        {
            
        }
    }
}
