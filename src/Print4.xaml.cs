using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Windows.Browser;
using System.Windows.Resources;

namespace GradFlash
{
	public partial class Print4 : Page
	{
        /// <summary>
        /// Navigating to this page does nothing yet; the eight card slots stay empty.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
	}
}
