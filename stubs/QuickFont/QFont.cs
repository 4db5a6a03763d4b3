// Stand-in for the QuickFont text renderer, which no package registry here serves. It holds the
// one member that the game calls; the game draws no text, so there is nothing for it to refresh.
namespace QuickFont
{
    class QFont
    {
        public static void ForceViewportRefresh()
        {
        }
    }
}
