/*
 * Stand-in for Syncfusion's WPF ribbon controls, which are not served here: plain WPF controls with
 * only what the main window's XAML and code use. The Ribbon shows its tabs and, below them, its
 * BackStage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Tools.Controls
{
    public enum SizeForm
    {
        Large
    }

    public class RibbonWindow : Window
    {
    }

    [ContentProperty("Items")]
    public class Ribbon : ContentControl
    {
        private readonly StackPanel panel = new StackPanel();
        private readonly TabControl tabs = new TabControl();
        private Backstage backStage;

        public Ribbon()
        {
            panel.Children.Add(tabs);
            Content = panel;
        }

        public ItemCollection Items => tabs.Items;

        public Backstage BackStage
        {
            get { return backStage; }
            set
            {
                if (backStage != null)
                {
                    panel.Children.Remove(backStage);
                }
                backStage = value;
                panel.Children.Add(value);
            }
        }

        public event ContextMenuEventHandler RibbonContextMenuOpening;

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            RibbonContextMenuOpening?.Invoke(this, e);
            base.OnContextMenuOpening(e);
        }
    }

    /// <summary>
    /// A tab whose content is its bars, side by side.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel bars = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Content = bars;
        }

        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public bool IsChecked
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        public UIElementCollection Items => bars.Children;
    }

    /// <summary>
    /// A group of buttons and lists under its header.
    /// </summary>
    [ContentProperty("Items")]
    public class RibbonBar : GroupBox
    {
        private readonly StackPanel items = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonBar()
        {
            Content = items;
        }

        public UIElementCollection Items => items.Children;
    }

    public class RibbonButton : Button
    {
        public string Label
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public SizeForm SizeForm { get; set; }
    }

    public class RibbonListBox : ListBox
    {
    }

    /// <summary>
    /// Holds its tabs and command buttons; a command button stands among the tab headers.
    /// </summary>
    public class Backstage : TabControl
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return base.IsItemItsOwnContainerOverride(item) || item is BackStageCommandButton;
        }
    }

    public class BackStageTab : TabItem
    {
    }

    public class BackStageCommandButton : Button
    {
        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
