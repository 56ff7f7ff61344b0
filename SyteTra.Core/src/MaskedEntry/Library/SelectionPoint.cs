/*
 * Holds a Start and End position with optional Text, where End is -1 when only a start is given.
 */
namespace MaskedEntry.Library
{
    public class SelectionPoint
    {
        public SelectionPoint(int start, int end)
        {
            Start = start;
            End = end;
        }

        /// <summary>
        /// -1 stands for "no end", so callers can tell this form from a two-position range.
        /// </summary>
        public SelectionPoint(int start)
        {
            Start = start;
            End = -1;
        }



        public int Start
        {
            get;
            set;
        }

        public int End
        {
            get;
            set;
        }

        public string Text { get; set; }
    }
}
