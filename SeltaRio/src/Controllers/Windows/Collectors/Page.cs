/*
 * Holds one step controller with two previous and two next links, primary and secondary. All five
 * are settable, and the constructor stores them without checks, so any may be null.
 */
using SeltaRio.Controllers.Base;
namespace SeltaRio.Controllers.Windows.Collectors
{
    public sealed class Page
    {
        #region Properties
        public LinkedListBaseController PageType { get; set; }
        public LinkedListBaseController PreviousPrimary { get; set; }
        public LinkedListBaseController PreviousSecondary { get; set; }
        public LinkedListBaseController NextPrimary { get; set; }
        public LinkedListBaseController NextSecondary { get; set; }
        #endregion

        #region Constructor
        public Page(LinkedListBaseController pageType, LinkedListBaseController previousPrimary, LinkedListBaseController previousSecondary, LinkedListBaseController nextPrimary, LinkedListBaseController nextSecondary)
        {
            PageType = pageType;
            PreviousPrimary = previousPrimary;
            PreviousSecondary = previousSecondary;
            NextPrimary = nextPrimary;
            NextSecondary = nextSecondary;
        }
        #endregion
    }

}
