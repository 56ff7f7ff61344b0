/*
 * Configuration type with no members, so an instance carries no settings.
 */
namespace SyteTra.Core.Models.Ebird
{
    public class EbirdConfig
    {
    }
}
