/*
 * Lets the user edit the app settings in a child window. The constructor copies Settings.Instance,
 * the backup restore points and the linked-image counts into the controls. Colour pickers write
 * their changes straight into the stored card brushes. OK copies the options back and calls Save,
 * while Cancel calls Reload. The window also restores or deletes backups through BackupRestore,
 * whose Done event refreshes this window or the storage browser, and it opens the linked-image and
 * card-format windows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GradFlash
{
	public partial class SettingsWindow : ChildWindow
	{
		public SettingsWindow()
		{
			InitializeComponent();
			initState();
		}
		
		/// <summary>
		/// The constructor runs this, and so does a settings reset, so that the controls show the
		/// values then held.
		/// </summary>
		private void initState()
		{
			ShowGradientStops(FrontBkgndBrushStart,FrontBkgndBrushStop,Settings.Instance.CardFrontBackground);
			ShowGradientStops(BackBkgndBrushStart,BackBkgndBrushStop,Settings.Instance.CardBackBackground);
			FillBackupPoints();
			// A PlayMode of true selects the normal option; false selects the spaced option.
			if(Settings.Instance.PlayMode)
				optPlayNormal.IsChecked=true;
			else
				optPlaySpaced.IsChecked=true;
			chkPrompt.IsChecked=Settings.Instance.AutoPrompt;
			CheckLinkedImagesStat();
		}

		private void CheckLinkedImagesStat()
		{
			chkCheckLinkedImages.IsChecked=Settings.Instance.CheckLinkedImages;
			var linkedImages=Storage.LinkedImageAssets.Count;
			var loadedLinkedImages=Storage.LoadedLinkedImageAssets.Count;
			LinkedImagesTotal.Text=linkedImages.ToString();
			LinkedImagesLoaded.Text=loadedLinkedImages.ToString();
			// With 5 linked images and 3 loaded, both buttons are enabled; with 5 of 5 loaded,
			// only Unload is enabled.
			btnLoadLinkedImages.IsEnabled=(loadedLinkedImages<linkedImages);
			btnUnloadLinkedImages.IsEnabled=(loadedLinkedImages>0);
		}

		private void FillBackupPoints()
		{
			// The list is cleared first because this runs again after a delete, and refilling
			// without clearing would add duplicate entries.
			lbPoints.Items.Clear();
			foreach(var restorePoint in Storage.GetRestorePointList())
				lbPoints.Items.Add(restorePoint);
		}

		private void FrontBkgndBrushStart_SelectedBrushChanged(object sender,SelectedBrushEventArgs e)
		{
			// This changes stop 0 of the brush held by Settings.Instance in place, so the card
			// updates before OK; stop 1 is the end colour.
			var brush=Settings.Instance.CardFrontBackground as LinearGradientBrush;
			brush.GradientStops[0].Color=(e.SelectedBrush as SolidColorBrush).Color;
		}

		private void FrontBkgndBrushStop_SelectedBrushChanged(object sender,SelectedBrushEventArgs e)
		{
			var brush=Settings.Instance.CardFrontBackground as LinearGradientBrush;
			brush.GradientStops[1].Color=(e.SelectedBrush as SolidColorBrush).Color;
		}

		private void BackBkgndBrushStart_SelectedBrushChanged(object sender,SelectedBrushEventArgs e)
		{
			var brush=Settings.Instance.CardBackBackground as LinearGradientBrush;
			brush.GradientStops[0].Color=(e.SelectedBrush as SolidColorBrush).Color;
		}

		private void BackBkgndBrushStop_SelectedBrushChanged(object sender,SelectedBrushEventArgs e)
		{
			var brush=Settings.Instance.CardBackBackground as LinearGradientBrush;
			brush.GradientStops[1].Color=(e.SelectedBrush as SolidColorBrush).Color;
		}

		private void ShowGradientStops(BrushPickerDropDown start,BrushPickerDropDown stop,Brush background)
		{
			// The background is expected to be a LinearGradientBrush with at least two stops, and
			// each picker gets its own SolidColorBrush.
			var brush=background as LinearGradientBrush;
			start.SelectedBrush=new SolidColorBrush(brush.GradientStops[0].Color);
			stop.SelectedBrush=new SolidColorBrush(brush.GradientStops[1].Color);
		}
		
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			if(optPlayNormal.IsChecked.Value)
				Settings.Instance.PlayMode=true;
			else
				Settings.Instance.PlayMode=false;
			Settings.Instance.AutoPrompt=chkPrompt.IsChecked.Value;
			Settings.Instance.CheckLinkedImages=chkCheckLinkedImages.IsChecked.Value;
			Settings.Instance.Save();
			DialogResult=true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Settings.Instance.Reload();
			DialogResult=false;
		}

		private void BtnResetSettings_Click(object sender, RoutedEventArgs e)
		{
			// Settings are reset only when the user confirms with OK, and the controls are then
			// filled again.
			if(MessageBox.Show(h.av.arg(19090),h.av.arg(19196),MessageBoxButton.OKCancel)==MessageBoxResult.OK)
			{
				Settings.Instance.Reset();
				initState();
			}
		}

		private void btnRestore_Click(object sender, RoutedEventArgs e)
		{
			if(lbPoints.SelectedItem==null)
				return;
			// The list holds the DateTime values that Storage.GetRestorePointList returned.
			DateTime time=(DateTime)lbPoints.SelectedItem;
			var restore=new BackupRestore();
			if(restore.Restore(time))
			{
				restore.Done+=BackupRestore_Done;
				// This window subscribes and unloads the storage browser only when Restore returns
				// true. The Done case 2 loads the browser again.
				App.Instance.MainContent.StorageBrowser.Unload();
				restore.Show();
				Close();
			}
		}

		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			if(lbPoints.SelectedItem==null)
				return;
			DateTime time=(DateTime)lbPoints.SelectedItem;
			var restore=new BackupRestore();
			if(restore.Delete(time))
			{
				restore.Done+=BackupRestore_Done;
				restore.Show();
			}
		}

		private void BackupRestore_Done(object sender,BackupRestoreArgs e)
		{
			// Case 3 refreshes the restore-point list. Any type other than 2 or 3 is ignored.
			switch(e.Type)
			{
				case 3:
					FillBackupPoints();
					break;
				case 2:
					App.Instance.MainContent.StorageBrowser.Load();
					break;
			}
		}

		private void btnLoadLinkedImages_Click(object sender, RoutedEventArgs e)
		{
			var liw = new LinkedImagesWindow();
			liw.LoadLinkedImages();
			// This window closes as soon as the load starts, so its image counts are not
			// refreshed.
			Close();
		}

		private void btnUnloadLinkedImages_Click(object sender, RoutedEventArgs e)
		{
			var liw = new LinkedImagesWindow();
			liw.UnloadLinkedImages();
			Close();
		}

		private void FormatButton_Click(object sender, RoutedEventArgs e)
		{
			// This window closes before the format dialog opens.
			DialogResult=true;
			var dlg=new FormatCardsDialog();
			dlg.Show();
		}
	}
}
