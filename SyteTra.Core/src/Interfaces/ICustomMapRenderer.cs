/*
 * Declares pushing a map position to a custom map renderer.
 */
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Interfaces
{
    public interface ICustomMapRenderer
    {
		void SendPosition(Position pos);
    }
}
