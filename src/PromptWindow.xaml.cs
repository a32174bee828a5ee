/*
 * Asks the user one question in a child window and keeps the typed text. Set Question before the
 * window loads so it replaces the caption text.
 */
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
	public partial class PromptWindow : ChildWindow
	{
		public PromptWindow()
		{
			InitializeComponent();
		}

		private void ChildWindow_Loaded(object sender,RoutedEventArgs e)
		{
			if(!string.IsNullOrWhiteSpace(Question))TxtBlockCaption.Text=Question;
		}

		public string Answer{get;private set;}

		public string Question{get;set;}
		
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		protected override void OnClosed(System.EventArgs e)
		{
			// Answer is filled on every close, whether the user pressed OK or Cancel, so callers
			// should check DialogResult before using it.
			Answer = TxtBox.Text;
			base.OnClosed(e);
		}
	}
}
