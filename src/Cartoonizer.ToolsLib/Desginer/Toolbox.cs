using System.Windows;
using System.Windows.Controls;

namespace Cartoonizer.ToolsLib.Desginer
{
    /// <summary>
    /// Holds the thumbnail buttons of one group, wrapped in rows.
    /// </summary>
    public class Toolbox : ItemsControl
    {
        static Toolbox()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(Toolbox), new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)))));
        }
    }
}
