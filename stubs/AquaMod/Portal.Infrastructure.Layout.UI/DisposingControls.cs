// Stand-in for the host application: the layout containers that dispose of their hosted controls.
using System.Windows.Forms;

namespace Portal.Infrastructure.Layout.UI
{
    public class DisposingPanel : Panel
    {
    }

    public class DisposingSplitContainer : SplitContainer
    {
    }
}
