/*
 * A user control whose progress storyboard, declared in its XAML resources, starts only when
 * BeginAnimation is called.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CartoonArt.Control
{
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            InitializeComponent();
        }

        internal void BeginAnimation()
        {
            // FindResource throws if the key is missing; the as cast yields null for a
            // non-Storyboard resource, which the check skips.
            var sb = this.FindResource("ProgressAnimation") as Storyboard;
            if (sb != null)
            {
                sb.Begin();
            }
        }
    }
}
