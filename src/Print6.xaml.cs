using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace GradFlash
{
    public partial class Print6 : Page
    {
        /// <summary>
        /// Called each time the navigation frame shows this page.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           
        }
    }
}
