/*
 * Empty model class; it declares no members, fields or behaviour at all.
 */
namespace SyteTra.Core.Models.Forms
{
    public class FormsCompletion
    {
    }
}
