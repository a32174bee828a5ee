/*
 * Holds one colour and mirrors its red, green and blue onto three sliders and a preview fill.
 * Moving a slider builds a new colour and passes it through SelectedColor, whose setter raises the
 * changing and changed events around storing and redrawing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GradFlash
{
    /// <summary>Picks a colour with red, green and blue sliders; Changing is raised before SelectedColor takes the new colour, Changed after.</summary>
    public partial class ColorPicker : UserControl
    {
        Color _selectedColor = Colors.Black;
        bool _showingColor;

        public event SelectedColorChangingHandler SelectedColorChanging;
        public event SelectedColorChangedHandler SelectedColorChanged;

        public ColorPicker()
        {
            InitializeComponent();
            // The setter skips equal values, so the starting black is drawn here directly.
            ShowColor();
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (_selectedColor == value)
                    return;
                if (SelectedColorChanging != null)
                    SelectedColorChanging(this, new SelectedColorEventArgs(value));
                _selectedColor = value;
                ShowColor();
                if (SelectedColorChanged != null)
                    SelectedColorChanged(this, new SelectedColorEventArgs(value));
            }
        }

        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_showingColor)
                SelectedColor = Color.FromArgb(_selectedColor.A, (byte)SliderRed.Value, (byte)SliderGreen.Value, (byte)SliderBlue.Value);
        }

        void ShowColor()
        {
            // ShowColor's own slider writes raise ValueChanged. While this flag is set those
            // events are ignored, so setting red does not store a colour whose green and blue are
            // still old.
            _showingColor = true;
            SliderRed.Value = _selectedColor.R;
            SliderGreen.Value = _selectedColor.G;
            SliderBlue.Value = _selectedColor.B;
            _showingColor = false;
            ColorPreview.Fill = new SolidColorBrush(_selectedColor);
        }
    }
}
