/*
 * Code-behind for a test page whose handlers are wired from its markup. Only the resize handler
 * does any work; the loaded, toolbar and title-bar handlers have empty bodies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace GradFlash
{
    public partial class TestPage : UserControl
    {
        public TestPage()
        {
            InitializeComponent();
        }

        void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
 
        private void ToolBar_ShowDetailsChanged(object sender, EventArgs e)
        {
            
        }

        void ToolBar_ShowControlsChanged(object sender, EventArgs e)
        {
            
        }

        private void TitleBar_CloseViewChanged(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Starts a mouse-driven resize of the application's main window from its bottom-right
        /// corner when the mouse button goes down.
        /// </summary>
        private void ResizeWindowFromBottom(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.DragResize(WindowResizeEdge.BottomRight);
        }
    }
}
