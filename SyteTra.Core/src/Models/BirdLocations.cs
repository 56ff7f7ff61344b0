/*
 * Declares an empty model class that has no members or behavior.
 */
namespace SyteTra.Core.Models
{
    public class BirdLocations
    {
    }
}
