using System.Windows.Controls;

namespace Silverwiz.Expander
{
    /// <summary>
    /// The side bar that stacks MainControl's Expanders.
    /// </summary>
    public class ExplorerBar : StackPanel
    {
    }
}
