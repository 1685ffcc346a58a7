/*
 * A user control whose code-behind only loads its XAML-defined content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CartoonArt.Control
{
    public partial class Block : UserControl
    {
        public Block()
        {
            InitializeComponent();
        }
    }
}
