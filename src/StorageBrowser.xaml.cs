/*
 * A tree of card groups and their card sets that the user can create, rename, delete, import into,
 * print, back up and play. Load fills _cardGroups from Storage and binds it as the tree's
 * ItemsSource, and Unload clears both, so any member that walks _cardGroups needs Load to have run
 * first. Tree selection is copied onto each item's IsSelected flag, and the selection and deletion
 * helpers read those flags. Changes to which card set is shown go out through
 * SelectedCardSetChanged. Import turns a tab-delimited text file into cards in the selected set's
 * storage element and then saves storage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using System.Xml.Linq;
using System.IO;
using System.Windows.Input;

namespace GradFlash
{
	public partial class StorageBrowser : UserControl
	{
		public event EventHandler<SelectedCardSetChangedEventArgs> SelectedCardSetChanged;
		/// <summary>
		/// The tree's data source. It is null before Load and after Unload.
		/// </summary>
		ObservableCollection<CardGroup> _cardGroups;

		/// <summary>
		/// Only card groups are reset here. Card sets keep their own IsDirty values.
		/// </summary>
		public void ClearDirtyCardGroups()
		{
			foreach (var cardGroup in _cardGroups)
				cardGroup.IsDirty = false;

		}

		/// <summary>
		/// Returns all card groups in the tree.
		/// </summary>
		public List<CardGroup> CardGroups { get { var cardGroups = new List<CardGroup>(); foreach (var cardGroup in _cardGroups) cardGroups.Add(cardGroup); return cardGroups; } }

		void TreeViewStorage_KeyUp(object sender, KeyEventArgs e)
		{
			// Only the Delete key acts, and not while the selected item is being edited, so the
			// key edits the name text instead of removing items.
			if (e.Key != Key.Delete)
				return;

			if ((TreeViewStorage.SelectedItem as EditingBase)?.IsEditing == true)
				return;      // no key handling while editing

			DeleteSelectedItems();
		}

		/// <summary>
		/// Gets a list of all selected items. This could be card groups or card sets.
		/// </summary>
		IList GetSelectedItems()
		{
			// Each group comes before its own card sets, so a selected set whose group is also
			// selected is taken out of that group before the group is removed.
			var selectedItems = new List<EditingBase>();
			foreach (var cardGroup in _cardGroups)
			{
				if (cardGroup.IsSelected)
					selectedItems.Add(cardGroup);
				foreach (var cardSet in cardGroup.CardSets)
                    if (cardSet.IsSelected)
						selectedItems.Add(cardSet);
			}

			return selectedItems;
		}

		void DeleteSelectedItems()
		{
			
			// This method handles the case where we are selecting variating types of selected items for deletion (i.e. card groups and card sets).
			// See the GetSelectedItems() method to understand why this problem exists.
			//
			// Since card sets cannot exist without a parent card group, deleting the parent card group will automatically remove the children card sets.
			// Because of this, we have to delete the parent items in order to successfully delete all types of items.
			var selectedItems = GetSelectedItems();
			// The loop uses index Count - count, so it walks forward. With 3 items, count goes 3,
			// 2, 1 and the indexes are 0, 1, 2. The list is built separately from the tree, so
			// removals don't shift it.
			int count = selectedItems.Count;
			if (count <= 0)
				return;

			// Nothing is removed unless the user confirms with OK.
			if (MessageBox.Show(Lang.DeleteCardSetSendToTrash, Lang.Delete, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				while (count > 0)
				{
					var selectedItem = selectedItems[selectedItems.Count - count];
					var cardSet = selectedItem as CardSet;
					if (cardSet != null)
						cardSet.CardGroup.RemoveCardSet(cardSet);

					var cardGroup = selectedItem as CardGroup;
					if (cardGroup != null)
					{
						// A group is taken off the tree, told through OnRemove, and storage is
						// flagged as changed.
						_cardGroups.Remove(cardGroup);
						cardGroup.OnRemove();
						Storage.IsDirty = true;
					}

					count--;
				}
			}

			// This runs even after Cancel. It passes the current tree selection on, or null when
			// that selection is not a card set.
			TreeViewStorage.Focus();
			RaiseSelectedCardSetChanged(TreeViewStorage.SelectedItem as CardSet, true);
		}

		void NewCardGroup()
		{
			// The new group is selected at once, which makes it the SelectedCardGroup for a
			// following NewCardSet.
			var cardGroup = Storage.CreateCardGroup(Lang.UntitledCardSet);
			_cardGroups.Add(cardGroup);
			TreeViewStorage.SelectedItem = cardGroup;
		}

		void NewCardSet()
		{
			// When a card set is selected, the new set goes into that set's parent group. With
			// nothing selected, no set is added.
			CardGroup cardGroup = SelectedCardGroup; 
			if (cardGroup != null)
			{
				var cardSet = cardGroup.AddCardSet();
				cardSet.Name = Lang.UntitledCardSet;
				TreeViewStorage.SelectedItem = cardGroup.CardSets.Last();
			}
		}

		public StorageBrowser()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Gets the selected card group. If a CardSet is seletected, this will return the CardSet's parent.
		/// </summary>
		CardGroup SelectedCardGroup
		{
			get
			{
				// A group is checked first, then a card set. Any other item, or no selection,
				// gives null.
				var cardGroup = TreeViewStorage.SelectedItem as CardGroup;
				if (cardGroup != null)
					return cardGroup;

				var cardSet = TreeViewStorage.SelectedItem as CardSet;
				if (cardSet != null)
					return cardSet.CardGroup;

				return null;
			}
		}

		private void TreeViewStorage_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// This keeps IsSelected matching the tree, since GetSelectedItems, GetSelectedCardSets
			// and deletion read that flag rather than the tree.
			var oldItem = e.OldValue as EditingBase;
			if (oldItem != null)
				oldItem.IsSelected = false;

			var newItem = e.NewValue as EditingBase;
			if (newItem != null)
				newItem.IsSelected = true;
		}

		public void RaiseSelectedCardSetChanged(CardSet cardSet, bool selectFirstCard)
		{
			if (SelectedCardSetChanged != null)
				SelectedCardSetChanged(this, new SelectedCardSetChangedEventArgs { CardSet = cardSet, SelectFirstCard = selectFirstCard });
		}

		private void CardSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The clicked element's DataContext is the card set, and the viewer is asked to show
			// its first card.
			RaiseSelectedCardSetChanged((sender as FrameworkElement).DataContext as CardSet, true);
		}

		private void BtnNew_Click(object sender, RoutedEventArgs e)
		{
			// With no group selected, only the card group command is offered, because a card set
			// needs a parent group. Menu index 0 always means a new group and index 1 a new set.
			if (SelectedCardGroup == null)
			{
				var lstCommands = new[] { Lang.CardGroup };
				var popUp = new Menu { ItemsSource = lstCommands };
				popUp.Closed += (s, e1) =>
						{
							// A null SelectedIndex means the menu closed without a choice.
							if (popUp.SelectedIndex == null) return;
							switch (popUp.SelectedIndex.Value)
							{
								case 0:
									NewCardGroup();
									break;
							}
						};

				popUp.Show(new Point(6, 130));
			}
			else
			{
				var lstCommands = new[] { Lang.CardGroup, Lang.CardSet };
				var popUp = new Menu { ItemsSource = lstCommands };
				popUp.Closed += (s, e1) =>
						{
							if (popUp.SelectedIndex == null)
							{ return; }
							switch (popUp.SelectedIndex.Value)
							{
								case 0:
									NewCardGroup();
									break;
								case 1:
									NewCardSet();
									break;
							}
						};
				popUp.Show(new Point(6, 130));
			}
		}

		private void BtnRename_Click(object sender, RoutedEventArgs e)
		{
			// Renaming uses the tree's own edit mode, during which the Delete key is ignored.
			TreeViewStorage.BeginEdit();
		}

		private void BtnDelete_Click(object sender, RoutedEventArgs e)
		{
			DeleteSelectedItems();
		}

		private void BtnSave_Click(object sender, RoutedEventArgs e)
		{
			App.Instance.Save(false);
		}

		private void BtnBackup_Click(object sender, RoutedEventArgs e)
		{
			var br = new BackupRestore();
			// The backup window opens only when Backup reports success.
			if (br.Backup())
				br.Show();
		}



		private void BtnImport_Click(object sender, RoutedEventArgs e)
		{
			// Ensure card set is selected.

			var cardSet = TreeViewStorage.SelectedItem as CardSet;
			// Import needs a card set as the target. A selected group is not enough.
			if (cardSet == null)
			{
				MessageBox.Show(Lang.NoCardSetSelectedToImport, Lang.ErrorEllipsis, MessageBoxButton.OK);
				return;
			}

			// Import from file path.

			App.Instance.Save(false);
			// Storage is saved before the file is chosen, and the finally block disposes the
			// stream even if ImportTab throws.
			FileStream stream = MainContent.BrowseForFile(Lang.ImportFromTabFile);
			try
			{
				if (stream != null)
				{
					ImportTab(stream, cardSet);
					MessageBox.Show(Lang.ImportCompleted, Lang.ImportCompleted, MessageBoxButton.OK);
					// After a successful import the main window is closed.
					Application.Current.MainWindow.Close();
				}
			}
			finally
			{

				if (stream != null)
					stream.Dispose();
			}

		}

		/// <summary>
		/// Each card starts at a line with the front-side label. That line's text becomes the
		/// front, and the lines after it, up to the next card label, become the back. Lines outside
		/// a card are skipped.
		/// </summary>
		void ImportTab(FileStream stream, CardSet targetCardSet)
		{
			// Ensure the target card set has a storage element.

			XElement storageElement = targetCardSet.StorageElement;
			// Without a storage element there is nowhere to add cards, so the file is not read and
			// nothing is saved.
			if (storageElement == null)
				return;

			// Open file stream as reader.

			var reader = new StreamReader(stream);

			// Parse stream reader for cards.

			string line = reader.ReadLine();
			while (true)
			{
				// Parse front side label. Only parse the card if it was found.

				if (line != null && line.StartsWith(Constant.FrontSide + Constant.TabDelimiterAsString))
				{
					// The first two characters and any leading spaces are removed, leaving only
					// the front text.
					line = line.Remove(0, 2).TrimStart(' ');

					XElement cardXml = XElement.Parse("<Card />");

					// Parse front side content.

					RichTextBox frontRichText = new RichTextBox();
					frontRichText.BorderThickness = new Thickness(0);
					frontRichText.Background = new SolidColorBrush(Colors.Transparent);
					Run frontText = new Run();
					frontText.Text = line;
					Paragraph frontParagraph = new Paragraph();
					frontParagraph.Inlines.Add(frontText);
					frontRichText.Blocks.Add(frontParagraph);
					// This template receives the rich text through SaveTextAsset and becomes the
					// card's front.
					XElement frontXml = XElement.Parse("<Root><RichTextBox VerticalScrollBarVisibility=\"Auto\"><Paragraph></Paragraph></RichTextBox></Root>");
					Storage.SaveTextAsset(frontXml, frontRichText);
					cardXml.Add(frontXml);

					// Parse back side content up to the next card label.

					RichTextBox backRichText = new RichTextBox();
					backRichText.BorderThickness = new Thickness(0);
					backRichText.Background = new SolidColorBrush(Colors.Transparent);
					line = reader.ReadLine();
					// Each back line becomes its own paragraph. A back-side label prefix is
					// removed, and other lines are kept as they are.
					while (line != null && !line.StartsWith(Constant.CardLabel + Constant.TabDelimiterAsString))
					{
						if (line.StartsWith(Constant.BackSide + Constant.TabDelimiterAsString))
							line = line.Remove(0, 2).TrimStart(' ');

						Run backText = new Run();
						backText.Text = line;
						Paragraph backParagraph = new Paragraph();
						backParagraph.Inlines.Add(backText);
						backRichText.Blocks.Add(backParagraph);

						try
						{
							line = reader.ReadLine();
						}
						catch
						{
							// A read that throws ends the back side.
							line = null;
						}
					}
					XElement backXml = XElement.Parse("<Root><RichTextBox VerticalScrollBarVisibility=\"Auto\"><Paragraph></Paragraph></RichTextBox></Root>");
					Storage.SaveTextAsset(backXml, backRichText);
					cardXml.Add(backXml);

					// Add imported card to card set.

					storageElement.Add(cardXml);
				}
				else
				{
					line = reader.ReadLine();
				}

				// End of stream is checked after each card or skipped line, which ends the outer
				// loop.
				if (reader.EndOfStream)
					break;
			}

			// Save the storage file.

			Storage.Save();
		}

		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			var printProgress = new PrintProgress();
			printProgress.Show();
			// A selected group contributes all of its card sets.
			printProgress.PrintCardSets(GetSelectedCardSets());
		}

		private void CardGroup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking a group clears the shown card set.
			RaiseSelectedCardSetChanged(null, false);
		}

		void StorageBrowser_BackupRestore(object sender, RoutedEventArgs e)
		{
			// Storage is unloaded before the restore. The Done handler reloads only when the
			// restore succeeds.
			Unload();
			var br = new BackupRestore();
			br.Done += br_Backup_Restore_Done;
			br.ImportIsolatedStorage();


		}

		void br_Backup_Restore_Done(object sender, BackupRestoreArgs e)
		{
			var br = (BackupRestore)sender;
			// The handler detaches itself so this BackupRestore instance doesn't keep the control
			// referenced.
			br.Done -= br_Backup_Restore_Done;
			if (e.Success)
				Load();
		}

		void StorageBrowser_BackupIsoStorage(object sender, RoutedEventArgs e)
		{
			var br = new BackupRestore();
			br.ExportIsolatedStorage();
		}

		void StorageBrowser_AutoLoadCards(object sender, RoutedEventArgs e)
		{
			Load();
		}

		void StorageBrowser_AutoUnloadCards(object sender, RoutedEventArgs e)
		{
			Unload();
		}

		public void Load()
		{
			// Each load builds a new collection, so earlier selection flags and the modified-items
			// list don't carry over, and the fresh data is marked clean.
			_cardGroups = new ObservableCollection<CardGroup>(Storage.Load());
			TreeViewStorage.ItemsSource = _cardGroups;
			ModifiedItemsContainer.Items.Clear();
			Storage.IsDirty = false;
		}

		public void Unload()
		{
			// Listeners are told to drop the shown card set before the tree loses its data.
			RaiseSelectedCardSetChanged(null, false);
			TreeViewStorage.ItemsSource = null;
			_cardGroups = null;
			ModifiedItemsContainer.Items.Clear();
			Storage.IsDirty = false;
		}

		public void SelectSearchResult(SearchResult result)
		{
			// selectFirstCard is false so the search hit, not the first card, is the one selected
			// next.
			RaiseSelectedCardSetChanged(result.CardSet, false);
			App.Instance.MainContent.ThumbnailList.SelectedCard = result.Card;
		}

		private void BtnPlayAll_Click(object sender, RoutedEventArgs e)
		{
			App.Instance.MainContent.StartPlay(MainContent.PlayMode.All);
		}

		private void BtnPlaySelected_Click(object sender, RoutedEventArgs e)
		{
			App.Instance.MainContent.StartPlay(MainContent.PlayMode.Selected);
		}

		/// <summary>
		/// Returns all selected card sets.
		/// </summary>
		public List<CardSet> GetSelectedCardSets()
		{
			var cardSets = new List<CardSet>();
			foreach (var cardGroup in _cardGroups)
				foreach (var cardSet in cardGroup.CardSets)
					if(cardGroup.IsSelected||cardSet.IsSelected)
						cardSets.Add(cardSet);
			return cardSets;
		}

		/// <summary>
		/// Returns all card sets.
		/// </summary>
		public List<CardSet> GetAllCardSets()
		{
			var cardSets = new List<CardSet>();
			foreach (var cardGroup in _cardGroups)
				foreach (var cardSet in cardGroup.CardSets)
					cardSets.Add(cardSet);
			return cardSets;
		}

		/// <summary>
		/// Returns the total card count in the storage hierarchy.
		/// </summary>
		public int TotalCardCount
		{
			get
			{
				var totalCardCount = 0;
				foreach (var cardGroup in _cardGroups)
					foreach (var cardSet in cardGroup.CardSets)
						totalCardCount += cardSet.Cards.Count();
				return totalCardCount;
			}
		}
	}
}
