/*
 * Lists the three alignment choices an entry's text can take.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public enum EntryTextAlignment
    {
        Start, Center , End
    }
}
