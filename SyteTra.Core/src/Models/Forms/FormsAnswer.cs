/*
 * Pairs a question string with an untyped answer object for submission.
 */
namespace SyteTra.Core.Models.Forms
{
    public class FormsAnswer
    {
        public string Question { get; set; }
        public object Answer { get; set; }
    }
}
