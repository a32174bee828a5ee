/*
 * Carries one colour to an event's handlers. It is set at construction and is read-only outside.
 */
using System;
using System.Windows.Media;

namespace GradFlash
{
    public class SelectedColorEventArgs : EventArgs
    {
        public SelectedColorEventArgs(Color selectedColor)
        {
            SelectedColor = selectedColor;
        }

        public Color SelectedColor { get; private set; }
    }
}
