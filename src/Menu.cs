using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// A pop-up list of choices shown at a point. Choosing one sets SelectedIndex, closes the
    /// menu and raises Closed; a click outside closes it with SelectedIndex null.
    /// </summary>
    public class Menu : Dialog
    {
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// The index of the chosen item, or null when the menu closed without a choice.
        /// </summary>
        public int? SelectedIndex { get; private set; }

        public event EventHandler Closed;

        protected override FrameworkElement GetContent()
        {
            SelectedIndex = null;

            ListBox listBox = new ListBox();
            listBox.ItemsSource = ItemsSource;
            listBox.SelectionChanged += ListBox_SelectionChanged;
            return listBox;
        }

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ListBox).SelectedIndex;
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
            Close();
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }
    }
}
