/*
 * Stand-in for Syncfusion's shared WPF styling types and its skin manager, which are not served here.
 */
using System.Windows;

namespace Syncfusion.Windows.Shared
{
    public enum VisualStyles
    {
        Default,
        Metro,
        Blend
    }

    public static class SkinStorage
    {
        public static readonly DependencyProperty VisualStyleProperty =
            DependencyProperty.RegisterAttached("VisualStyle", typeof(string), typeof(SkinStorage));

        /// <summary>
        /// Records the style's name on the element.
        /// </summary>
        public static void SetVisualStyle(DependencyObject element, string style)
        {
            element.SetValue(VisualStyleProperty, style);
        }
    }
}

namespace Syncfusion.SfSkinManager
{
    public static class SfSkinManager
    {
        public static bool ApplyStylesOnApplication { get; set; }
    }
}
