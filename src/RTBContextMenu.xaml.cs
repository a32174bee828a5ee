/*
 * Shows a cut, copy and paste menu for one RichTextBox through the Dialog base class. GetContent
 * builds the menu from the application's DefaultTemplate resource and hooks three named buttons to
 * handlers. Each handler works on the box's current selection through the system clipboard,
 * ignores any exception, then closes the menu. A click outside the menu also closes it. A separate
 * static method lays out Cut, Copy and Paste buttons in code, with no handlers attached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace GradFlash
{
    public class RTBContextMenu : Dialog
    {

        /// <summary>
        /// Set once by the constructor; every handler reads or writes its Selection, so it must not
        /// be null when a button is clicked.
        /// </summary>
        private RichTextBox richTextBox;

        private Button buttonCopy;
        private Button buttonCut;
        private Button buttonPaste;

        public RTBContextMenu(RichTextBox richTextBox)
        {
            this.richTextBox = richTextBox;
        }

        protected override FrameworkElement GetContent()
        {


            // Both casts throw if the DefaultTemplate resource is missing or is not a
            // DataTemplate. LoadContent builds a new element tree on each call, so the button
            // fields are reassigned each time.
            DataTemplate contentTemplate = (DataTemplate)Application.Current.Resources["DefaultTemplate"];
            FrameworkElement content = (FrameworkElement)contentTemplate.LoadContent();

            // The template must name its buttons cutbutton, copybutton and pastebutton; FindName
            // returns null for a missing name, and the Click subscription then throws
            // NullReferenceException.
            buttonCut = (Button)content.FindName("cutbutton");
            buttonCut.Click += new RoutedEventHandler(CutButton_Click);

            buttonCopy = (Button)content.FindName("copybutton");
            buttonCopy.Click += new RoutedEventHandler(CopyButton_Click);

            buttonPaste = (Button)content.FindName("pastebutton");
            buttonPaste.Click += new RoutedEventHandler(PasteButton_Click);

            return content;
        }

        private static FrameworkElement contentTemplate()
        {


            // A bordered box with a small drop shadow wraps a two-column grid.
            Border border = new Border();
            border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 167, 171, 176));
            border.BorderThickness = new Thickness(1);
            border.Background = new SolidColorBrush(Colors.White);
            border.Effect = new System.Windows.Media.Effects.DropShadowEffect() { BlurRadius = 3, Color = Color.FromArgb(255, 230, 227, 236) };

            Grid grid = new Grid();
            grid.Margin = new Thickness(1);
            // Columns of 25 and 105 pixels give 130 pixels, plus a 1-pixel grid margin and 1-pixel
            // border on each side, 134 in all.
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(105) });

            // With no column set, this rectangle sits in column 0 and shades the 25-pixel icon
            // strip; the next one, 1 pixel wide and right-aligned in the same column, draws a
            // divider at the strip's edge.
            Rectangle rectangle0 = new Rectangle();
            rectangle0.Fill = new SolidColorBrush(Color.FromArgb(255, 233, 238, 238));
            grid.Children.Add(rectangle0);

            Rectangle rectangle1 = new Rectangle();
            rectangle1.Fill = new SolidColorBrush(Color.FromArgb(255, 226, 228, 231));
            rectangle1.HorizontalAlignment = HorizontalAlignment.Right;
            rectangle1.Width = 1;
            grid.Children.Add(rectangle1);

            Button button1 = new Button();
            button1.Height = 22;
            button1.Margin = new Thickness(0,0,0,0);
            button1.HorizontalAlignment = HorizontalAlignment.Stretch;
            button1.VerticalAlignment = VerticalAlignment.Top;
            button1.HorizontalContentAlignment = HorizontalAlignment.Left;
            button1.Style = Application.Current.Resources["flatToolbarButtonStyle"] as Style;
            // Spanning both columns makes the whole row clickable; the icon's 1-pixel margin plus
            // 16-pixel width plus the label's 16-pixel margin starts the label at 33 pixels, past
            // the 25-pixel strip.
            Grid.SetColumnSpan(button1, 2);

            StackPanel stack1 = new StackPanel();
            stack1.Orientation = Orientation.Horizontal;

            Image image1 = new Image();
            image1.HorizontalAlignment = HorizontalAlignment.Left;
            image1.Width = 16;
            image1.Height = 16;
            image1.Margin = new Thickness(1, 0, 0, 0);
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/edit_cut.gif", UriKind.RelativeOrAbsolute));
            stack1.Children.Add(image1);

            TextBlock text1 = new TextBlock();
            text1.Text = "Cut";
            text1.HorizontalAlignment = HorizontalAlignment.Left;
            text1.Margin = new Thickness(16, 0, 0, 0);
            stack1.Children.Add(text1);

            button1.Content = stack1;
            grid.Children.Add(button1);

            Button button2 = new Button();
            button2.Height = 22;
            // Buttons share one grid cell and are stacked by top margin: 22 pixels of height plus
            // a 2-pixel gap gives offsets 0, 24 and 48.
            button2.Margin = new Thickness(0, 24, 0, 0);
            button2.HorizontalAlignment = HorizontalAlignment.Stretch;
            button2.VerticalAlignment = VerticalAlignment.Top;
            button2.HorizontalContentAlignment = HorizontalAlignment.Left;
            button2.Style = Application.Current.Resources["flatToolbarButtonStyle"] as Style;
            Grid.SetColumnSpan(button2, 2);

            StackPanel stack2 = new StackPanel();
            stack2.Orientation = Orientation.Horizontal;

            Image image2 = new Image();
            image2.HorizontalAlignment = HorizontalAlignment.Left;
            image2.Width = 16;
            image2.Height = 16;
            image2.Margin = new Thickness(1, 0, 0, 0);
            image2.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/edit_copy.gif", UriKind.RelativeOrAbsolute));
            stack2.Children.Add(image2);

            TextBlock text2 = new TextBlock();
            text2.Text = "Copy";
            text2.HorizontalAlignment = HorizontalAlignment.Left;
            text2.Margin = new Thickness(16, 0, 0, 0);
            stack2.Children.Add(text2);

            button2.Content = stack2;
            grid.Children.Add(button2);

            Button button3 = new Button();
            button3.Height = 22;
            button3.Margin = new Thickness(0, 48, 0, 0);
            button3.HorizontalAlignment = HorizontalAlignment.Stretch;
            button3.VerticalAlignment = VerticalAlignment.Top;
            button3.HorizontalContentAlignment = HorizontalAlignment.Left;
            button3.Style = Application.Current.Resources["flatToolbarButtonStyle"] as Style;
            Grid.SetColumnSpan(button3, 2);

            StackPanel stack3 = new StackPanel();
            stack3.Orientation = Orientation.Horizontal;

            Image image3 = new Image();
            image3.HorizontalAlignment = HorizontalAlignment.Left;
            image3.Width = 16;
            image3.Height = 16;
            image3.Margin = new Thickness(1, 0, 0, 0);
            image3.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("images/edit_paste.gif", UriKind.RelativeOrAbsolute));
            stack3.Children.Add(image3);

            TextBlock text3 = new TextBlock();
            text3.Text = "Paste";
            text3.HorizontalAlignment = HorizontalAlignment.Left;
            text3.Margin = new Thickness(16, 0, 0, 0);
            stack3.Children.Add(text3);

            button3.Content = stack3;
            grid.Children.Add(button3);

            border.Child = grid;

            return border;
        }

        private void CutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only plain text is copied, without formatting. The selection is cleared only
                // after SetText returns, so a failed clipboard write leaves the text in place.
                Clipboard.SetText(richTextBox.Selection.Text);
                richTextBox.Selection.Text = "";
            }
            catch
            {
                // didn't work, probably not allowed.
            }
            // The menu closes whether or not the clipboard call succeeded.
            this.Close();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike Cut, the box's content is left unchanged.
                Clipboard.SetText(richTextBox.Selection.Text);
            }
            catch (Exception exc)
            {
                // didn't work, probably not allowed.
            }
            this.Close();
        }

        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting Selection.Text replaces the selected text with the clipboard's plain
                // text; with nothing selected, it is inserted at the caret. If GetText throws, the
                // box is unchanged.
                richTextBox.Selection.Text = Clipboard.GetText();
            }
            catch (Exception exc)
            {
                // didn't work, probably not allowed.
            }
            this.Close();
        }

        /// <summary>
        /// Dismissing the menu this way leaves the clipboard and the box untouched.
        /// </summary>
        protected override void OnClickOutside()
        {
            this.Close();
        }
    }
}
