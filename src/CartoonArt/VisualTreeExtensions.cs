using System.Windows;
using System.Windows.Media;

namespace CartoonArt
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Walks up the visual tree and returns the first T, or null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
