/*
 * Declares two event handler signatures with identical parameters, both passing
 * SelectedColorEventArgs.
 */
using System.Windows;

namespace GradFlash
{
    public delegate void SelectedColorChangedHandler(object sender, SelectedColorEventArgs e);

    public delegate void SelectedColorChangingHandler(object sender, SelectedColorEventArgs e);
}
