/*
 * Builds a fresh list box and resets SelectedIndex each time the dialog asks for content, so a
 * reopened menu starts with no choice. Both ways of closing raise Closed, so handlers read
 * SelectedIndex there.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>A pop-up list of choices: choosing one sets SelectedIndex, closes and raises Closed; a click outside closes with null.</summary>
    public class Menu : Dialog
    {
        public IEnumerable ItemsSource { get; set; }

        public int? SelectedIndex { get; private set; }

        public event EventHandler Closed;

        protected override FrameworkElement GetContent()
        {
            SelectedIndex = null;
            ListBox listBox = new ListBox { ItemsSource = ItemsSource };
            listBox.SelectionChanged += ListBox_SelectionChanged;
            return listBox;
        }

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ((ListBox)sender).SelectedIndex;
            // The index is -1 when the selection is cleared, and that must not close the menu.
            if (index < 0)
                return;
            SelectedIndex = index;
            CloseMenu();
        }

        protected override void OnClickOutside()
        {
            SelectedIndex = null;
            CloseMenu();
        }

        void CloseMenu()
        {
            // Close runs before Closed is raised, so handlers find the menu already shut and
            // SelectedIndex already set.
            Close();
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }
    }
}
