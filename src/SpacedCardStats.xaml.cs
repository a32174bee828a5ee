using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
	public partial class SpacedCardStats : UserControl
	{
	}
}
