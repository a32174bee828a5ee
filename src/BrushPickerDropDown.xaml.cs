/*
 * Lets the user pick a brush from a drop-down of stock solid brushes, or a custom colour chosen in
 * a child window. Changes to the SelectedBrush property, selections in the combo box and the
 * custom colour window all pass through UpdateDropDown. It matches the brush to a list entry by
 * colour, or adds it as the one custom entry, selects that entry and raises SelectedBrushChanged.
 * OnApplyTemplate fetches the template parts and builds the list; before it runs, brush changes
 * only raise the event. IsDropDownOpen is pushed to the combo box, and the combo box's open and
 * close events are raised again by this control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace GradFlash
{
    public class BrushPickerDropDown : Control
    {
        /// <summary>
        /// The templated combo box named ColorChoices; it stays null until OnApplyTemplate runs.
        /// </summary>
        ComboBoxEx colorChoicesComboBox;

        /// <summary>
        /// The one entry added to _brushSource for a brush with no colour match; UpdateDropDown
        /// removes the previous one before adding a new one.
        /// </summary>
        Brush CustomSelectedBrush;

        /// <summary>
        /// Items of the combo box, filled from StockSolidBrushes.Brushes in OnApplyTemplate; while
        /// it is null, UpdateDropDown skips matching and selection.
        /// </summary>
        private ObservableCollection<Brush> _brushSource; 

        // Declare a delegate to use when the SelectedBrush property has changed. 
        public delegate void SelectedBrushChangedHandler(Object sender, SelectedBrushEventArgs e);

        // Declare the event that corresponds to the delegate. 
        public event SelectedBrushChangedHandler SelectedBrushChanged;

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        public BrushPickerDropDown()
        {
            // Links the control to its default style, whose template must supply ColorChoices and
            // CustomColourButton.
            DefaultStyleKey = typeof(BrushPickerDropDown);
        }

        public Brush SelectedBrush
        {
            get { return GetValue(SelectedBrushProperty) as Brush; }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public static readonly DependencyProperty SelectedBrushProperty =
            DependencyProperty.Register(
                "SelectedBrush",
                typeof(Brush),
                typeof(BrushPickerDropDown),
                new PropertyMetadata(null, OnSelectedBrushChanged));

        /// <summary>
        /// Runs only when the stored value changes, including when the combo box selection handler
        /// assigns SelectedBrush.
        /// </summary>
        private static void OnSelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BrushPickerDropDown control = d as BrushPickerDropDown;
            Brush brush = e.NewValue as Brush;
            if (control != null)
            {
                control.UpdateDropDown(brush);
            }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(bool),
                typeof(BrushPickerDropDown),
                new PropertyMetadata(false, OnIsDropDownOpenChanged));

        /// <summary>
        /// If the template has not been applied yet, the new state is only stored and nothing is
        /// forwarded.
        /// </summary>
        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BrushPickerDropDown control = d as BrushPickerDropDown;
            bool isOpen = (bool) e.NewValue;
            if (control != null && control.colorChoicesComboBox != null)
            {
                control.colorChoicesComboBox.IsDropDownOpen = isOpen;
            }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast and name must match the template; a different part type throws here.
            colorChoicesComboBox = (ComboBoxEx)GetTemplateChild("ColorChoices");

            // The list is rebuilt from the stock brushes each time the template is applied.
            _brushSource = new ObservableCollection<Brush>();
            foreach(var brush in StockSolidBrushes.Brushes)
            {
                _brushSource.Add(brush);
            }
            colorChoicesComboBox.ItemsSource = _brushSource;

            // Applies a brush set before the template existed; the selection handler is attached
            // afterwards, so this first selection is not written back to SelectedBrush.
            if (SelectedBrush != null)
            {
                UpdateDropDown(SelectedBrush);
            }            
                                
            colorChoicesComboBox.SelectionChanged += ColorChoicesComboBox_SelectionChanged;

            var customColourButton = (Button)GetTemplateChild("CustomColourButton");
            customColourButton.Click += CustomColor_Click;

            colorChoicesComboBox.DropDownOpened += ColorChoicesComboBox_DropDownOpened;
            colorChoicesComboBox.DropDownClosed += ColorChoicesComboBox_DropDownClosed;


        }


        void ColorChoicesComboBox_DropDownClosed(object sender, EventArgs e)
        {
            RaiseDropDownClosedEvent();
        }

        void ColorChoicesComboBox_DropDownOpened(object sender, EventArgs e)
        {
            RaiseDropDownOpenedEvent();
        }

        /// <summary>
        /// Only the first added item is used; a change with no added items leaves SelectedBrush as
        /// it is.
        /// </summary>
        void ColorChoicesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                SelectedBrush = (Brush)e.AddedItems[0];
            }
        }

        private void RaiseDropDownOpenedEvent()
        {
            if (DropDownOpened != null)
            {
                DropDownOpened(this, new EventArgs());
            }
        }

        private void RaiseDropDownClosedEvent()
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Starts the picker on the current colour when the brush is solid, or gray when there is
        /// none; a non-solid brush leaves the picker's own starting colour.
        /// </summary>
        private void ShowCustomColorPickerWindow()
        {
            ColorPicker colorPicker = new ColorPicker();

            ChildWindow cw = new ChildWindow();
            cw.Content = colorPicker;

            if (SelectedBrush != null)
            {
                SolidColorBrush scb = SelectedBrush as SolidColorBrush;
                if (scb != null)
                {
                    colorPicker.SelectedColor = scb.Color;
                }
            }
            else
            {
                colorPicker.SelectedColor = Colors.Gray;
            }
            
            cw.Show();
            cw.Closed += CustomColor_Closed;
        }

        private void CustomColor_Closed(object sender, EventArgs e)
        {
            // Reads the colour from the picker hosted in the closing window and wraps it in a new
            // solid brush.
            Color selectedColor = ((ColorPicker)((ChildWindow)sender).Content).SelectedColor;
            UpdateDropDown(new SolidColorBrush(selectedColor));
        }

        /// <summary>
        /// For example, a brush whose colour equals a stock entry selects that entry; a colour not
        /// in the list replaces the previous custom entry and becomes the selected item. The event
        /// is raised in both cases, and also before the template exists.
        /// </summary>
        private void UpdateDropDown(Brush brush)
        {
            SolidColorBrush scb = brush as SolidColorBrush;

            if (_brushSource != null)
            {
                Brush foundBrush = null;
                if (scb != null)
                {
                    // Matches by colour value rather than by reference, so a new SolidColorBrush
                    // of a listed colour selects the existing item.
                    var match = from ci in _brushSource
                                where ci is SolidColorBrush && ((SolidColorBrush)ci).Color == scb.Color
                                select ci;
                    foundBrush = match.FirstOrDefault();
                }

                if (foundBrush == null)
                {
                    if (CustomSelectedBrush != null)
                    {
                        _brushSource.Remove(CustomSelectedBrush);
                    }
                    _brushSource.Add(brush);
                    CustomSelectedBrush = brush;
                    foundBrush = brush;
                }

                // When this changes the selection, the combo box handler writes the item back to
                // SelectedBrush.
                colorChoicesComboBox.SelectedItem = foundBrush;
            }

            OnSelectedBrushChanged(brush);
        }

        private void CustomColor_Click(object sender, RoutedEventArgs e)
        {
            ShowCustomColorPickerWindow();
        }

        /// <summary>
        /// Called when the selected brush of the control has changed. 
        /// </summary>
        /// <param name="brush">
        /// The newly selected brush.
        /// </param>
        private void OnSelectedBrushChanged(Brush brush)
        {
            // Raises the event only when there are subscribers.
            if (SelectedBrushChanged != null)
            {
                SelectedBrushChanged(this, new SelectedBrushEventArgs(brush));
            }
        }  
    }

    public class SelectedBrushEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read by handlers of SelectedBrushChanged.
        /// </summary>
        public readonly Brush SelectedBrush;

        public SelectedBrushEventArgs(Brush selectedBrush)
        {
            SelectedBrush = selectedBrush;
        }
    }

}
