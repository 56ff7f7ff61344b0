/*
 * Holds a string Id and Description pair for one dropdown entry.
 */
namespace SyteTra.Core.Models
{
    public class DropdownOptiontmp
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }
}
