/*
 * Holds a single flag telling whether a form is available.
 */
namespace SyteTra.Core.Models.GameCheck
{
    public class GamecheckFormAvailableResult
    {
        public bool HasAvailableForm { get; set; }
    }
}
