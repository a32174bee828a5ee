/*
 * Hosts the flash-card editor: a thumbnail list of the loaded card set, front and back designers
 * for the selected card, a font ribbon, drag reordering, moving cards between sets, and the switch
 * into play mode. Card_Collection is an observable copy of the loaded set's cards and is the
 * list's ItemsSource. Its CollectionChanged handler writes each single add or remove back into
 * _cardSet. Code that has already updated _cardSet itself detaches that handler around its own
 * collection edits. Play mode is entered and left behind a curtain storyboard, whose completion
 * builds or removes the PlayControl depending on IsPlaying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using LicenseLib;

namespace GradFlash
{
    public partial class MainContent : UserControl
    {
        /// <summary>
        /// Index of the last selected thumbnail. UpdateCardSelection uses it to pick a nearby card
        /// when the selection becomes empty. LoadCardSet resets it to null so an index from the
        /// previous set is never reused.
        /// </summary>
        int? _thumbListIndex = null;
        CardFaceDesigner _cardFaceDesigner = null;

        /// <summary>
        /// The designer, front or back, that DesignerSelectionChanged last made active. It stays
        /// null until a pane or element has been clicked.
        /// </summary>
        public CardFaceDesigner CardFaceDesigner
        {
            get { return _cardFaceDesigner; }
        }

        public MainContent()
        {
            InitializeComponent();
        }

        private void OnStorageBrowserPinHovering(object sender, RoutedEventArgs e)
        {
            ShowStorageBrowser(true);
        }

        private void OnStorageBrowserHideHovering(object sender, RoutedEventArgs e)
        {
            ShowStorageBrowser(false);
        }

        /// <summary>
        /// Hiding stores the current column width in _trayWidth before setting the column to 0
        /// pixels and collapsing the splitter. Showing restores that stored width, so a width the
        /// user dragged to is kept across hide and show.
        /// </summary>
        private void ShowStorageBrowser(bool show)
        {
            if (show)
            {
                if (StorageBrowser != null)
                {
                    ColumnDefinitionStorage.Width = new GridLength(_trayWidth.Value, GridUnitType.Pixel);
                    GridSplitter.Visibility = Visibility.Visible;
                }
            }
            else
            {
                _trayWidth = ColumnDefinitionStorage.Width.Value;
                ColumnDefinitionStorage.Width = new GridLength(0, GridUnitType.Pixel);
                GridSplitter.Visibility = Visibility.Collapsed;
            }
        }

        void listBoxCardThumbnails_KeyUp(object sender, KeyEventArgs e)
        {
            // On Delete, the thumbnail list's current SelectedItems are handed to the
            // DeleteCardCommand kept in this control's Resources.
            if (e.Key == Key.Delete)
                (Resources[Utilities.Resources.StringDeleteCard] as DeleteCardCommand).Execute(ThumbnailList.ListBoxCardThumbnails.SelectedItems);
        }

        /// <summary>
        /// Adds a card that is already part of _cardSet. The handler is detached so the Add does
        /// not reach Card_Collection_CollectionChanged, which would call _cardSet.InsertCard for it
        /// a second time.
        /// </summary>
        public void AddCard(Card card)
        {
            Card_Collection.CollectionChanged -= Card_Collection_CollectionChanged;
            Card_Collection.Add(card);
            Card_Collection.CollectionChanged += Card_Collection_CollectionChanged;
        }

        /// <summary>
        /// When StorageBrowser.TotalCardCount is 40 or more, a TrialMode window is shown and no
        /// card is created. Otherwise _cardSet.AddCard supplies the card, and it is appended to
        /// Card_Collection with the sync handler detached, as in the overload above.
        /// </summary>
        public void AddCard()
        {
            // Free version cannot go beyond 40 cards
            if (StorageBrowser.TotalCardCount >= 40)
            {
                TrialMode trial = new TrialMode();
                trial.Show();
                return;
            }

            Card card = _cardSet.AddCard();
            Card_Collection.CollectionChanged -= Card_Collection_CollectionChanged;
            Card_Collection.Add(card);
            Card_Collection.CollectionChanged += Card_Collection_CollectionChanged;

            // Selection and scrolling are deferred to the dispatcher so the ListBox has generated
            // a container for the new card before it is selected and scrolled into view.
            Dispatcher.BeginInvoke
            (
                () =>
                {
                    ThumbnailList.ListBoxCardThumbnails.SelectedItem = card;
                    ThumbnailList.ListBoxCardThumbnails.ScrollIntoView(card);
                }
            );
        }

        /// <summary>
        /// The prompt shows the count, e.g. "Delete 3 card(s)?", and nothing changes unless OK is
        /// chosen.
        /// </summary>
        public void DeleteCards(IList cards)
        {
            if (MessageBox.Show("Delete " + cards.Count + " card(s)?", "Delete Card", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Detaching the list's SelectionChanged handler stops each removal from triggering
                // selection handling mid-loop. UpdateCardSelection runs once after the loop
                // instead.
                this.ThumbnailList.ListBoxCardThumbnails.SelectionChanged -= this.ThumbnailList.ListBoxCardThumbnails_SelectionChanged;

                // The caller may pass the live SelectedItems list, which shrinks as cards leave
                // the collection. The loop therefore runs over a copy.
                var cardList = new List<Card>(cards.Cast<Card>());
                foreach (Card card in cardList)
                {
                    // _cardSet is updated directly, so the collection handler is detached for the
                    // matching Remove. Otherwise the card would also be removed from the set
                    // through Card_Collection_CollectionChanged.
                    _cardSet.RemoveCard(card);
                    Card_Collection.CollectionChanged -= Card_Collection_CollectionChanged;
                    Card_Collection.Remove(card);
                    Card_Collection.CollectionChanged += Card_Collection_CollectionChanged;

                }
                this.ThumbnailList.ListBoxCardThumbnails.SelectionChanged += this.ThumbnailList.ListBoxCardThumbnails_SelectionChanged;
                UpdateCardSelection();
                UpdateCardIndex();
            }
        }

        private void BtnNewCard_Click(object sender, RoutedEventArgs e)
        {
            AddCard();
        }

        private void BtnMoveCardDown_Click(object sender, RoutedEventArgs e)
        {
            MoveCardsDown();
        }

        private void BtnMoveCardUp_Click(object sender, RoutedEventArgs e)
        {
            MoveCardsUp();
        }

        /// <summary>
        /// These moves go through Card_Collection with the sync handler attached, so each Remove
        /// and Insert is also applied to _cardSet by Card_Collection_CollectionChanged.
        /// </summary>
        private void MoveCardsDown()
        {
            if (ThumbnailList.SelectedCard == null)
                return;

            Card[] cards;
            int index;

            // Create a copy of the selected cards.
            cards = new Card[ThumbnailList.SelectedCards.Count];
            // Copying the selection to an array matters because moving items in Card_Collection
            // can change ThumbnailList.SelectedCards while the loop is running.
            ThumbnailList.SelectedCards.CopyTo(cards, 0);

            // Reverse to maintain cards' order after being moved down.
            SortCards(cards, true);

            // Nothing to do if the lowest selected card is already the last one.
            index = Card_Collection.IndexOf(cards[0]);
            // After the descending sort, cards[0] is the selected card with the highest Index. If
            // it already sits at the last position, no selected card can move down.
            if (index == Card_Collection.Count - 1)
                return;

            // Highest cards move first so a card never jumps over another selected one. Example
            // with [A,B,C,D] and B,C selected: C is removed from index 2, leaving [A,B,D], and is
            // appended to give [A,B,D,C]. B is then removed from index 1 and inserted at 2, giving
            // [A,D,B,C].
            foreach (Card card in cards)
            {
                index = Card_Collection.IndexOf(card);
                Card_Collection.Remove(card);

                // After the removal, index + 1 equals Count only when the card was second to last,
                // so it goes to the end.
                if (index + 1 == Card_Collection.Count)
                    Card_Collection.Add(card);
                else
                    Card_Collection.Insert(index + 1, card);
            }

            // Update UI layout of cards.
            ThumbnailList.SelectedCards = cards;
        }

        private void MoveCardsUp()
        {
            if (ThumbnailList.SelectedCard == null)
                return;

            Card[] cards;
            int index;

            cards = new Card[ThumbnailList.SelectedCards.Count];
            ThumbnailList.SelectedCards.CopyTo(cards, 0);

            // An ascending sort puts the topmost card first, so each card moves into a slot that
            // no selected card still needs.
            SortCards(cards, false);

            // Nothing to do if the topmost selected card is already the first one.
            index = Card_Collection.IndexOf(cards[0]);
            if (index == 0)
                return;

            // Example with [A,B,C,D] and B,D selected: B moves from 1 to 0, giving [B,A,C,D]. D is
            // then removed from 3 and inserted at 2, giving [B,A,D,C].
            foreach (Card card in cards)
            {
                index = Card_Collection.IndexOf(card);
                Card_Collection.Remove(card);
                Card_Collection.Insert(index - 1, card);
            }

            // Update UI layout of cards.
            ThumbnailList.SelectedCards = cards;
        }

        /// <summary>
        /// An in-place bubble sort on Card.Index, repeated until a pass makes no swap. With zero or
        /// one card the inner loop never runs. aReverse turns the ascending result into descending
        /// order.
        /// </summary>
        private void SortCards(Card[] aCards, bool aReverse)
        {
            bool swapped;
            Card lastCard;

            // Sort cards by index.
            do
            {
                swapped = false;
                for (int inner = 0; inner < aCards.Count() - 1; inner++)
                {
                    if (aCards[inner].Index > aCards[inner + 1].Index)
                    {
                        lastCard = aCards[inner];
                        aCards[inner] = aCards[inner + 1];
                        aCards[inner + 1] = lastCard;
                        swapped = true;
                    }
                }
            }
            while (swapped);

            if (aReverse)
                Array.Reverse(aCards);
        }

        private void UpdateCardIndex()
        {
            // Deferred so it runs after the ListBox has updated its containers for the latest
            // collection change. Each container's Card then refreshes its index, and the
            // spaced-repetition stats in the list are recomputed.
            Dispatcher.BeginInvoke
            (
                () =>
                {
                    foreach (ListBoxItem item in ItemsControlExtensions.GetContainers(ThumbnailList.ListBoxCardThumbnails))
                    {
                        (item.Content as Card).UpdateIndex();
                    }
                    ThumbnailList.UpdateSpacedCardStats();
                }
            );
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            StartPlay(PlayMode.Single);
        }

        private void BtnEndPlay_Click(object sender, RoutedEventArgs e)
        {
            // Starting the curtain while a PlayControl exists means its Completed handler takes
            // the teardown branch.
            StoryboardCurtainIn.Begin();
        }

        public void StartPlay(PlayMode mode)
        {
            // The project is saved before play begins; the mode is then stored for
            // StoryboardCurtainIn_Completed to read once the curtain is closed.
            App.Instance.Save(false);

            _playMode = mode;
            StoryboardCurtainIn.Begin();
        }

        /// <summary>
        /// Play mode is defined only by whether a PlayControl instance is present;
        /// StoryboardCurtainIn_Completed sets and clears it.
        /// </summary>
        public bool IsPlaying
        {
            get { return _playControl != null; }
        }

        /// <summary>
        /// Runs while the curtain covers the view and toggles play mode. Both branches end by
        /// opening the curtain again with StoryboardCurtainOut.
        /// </summary>
        private void StoryboardCurtainIn_Completed(object sender, EventArgs e)
        {
            if (IsPlaying)
            {
                // Stop timer if it is running.
                _playControl.StopTimers();

                // Save user settings
                Settings.Instance.Save();

                // The Click handler is removed before the control is dropped, so the discarded
                // PlayControl keeps no reference back to this control.
                _playControl.BtnEndPlay.Click -= new RoutedEventHandler(BtnEndPlay_Click);
                App.Instance.MainPage.MainContainer.Children.Remove(_playControl);
                _playControl = null;

                // Update the current view.
                ThumbnailList.UpdateSpacedCardStats();

                // Save changes.
                App.Instance.Save(false);
            }
            else
            {
                // A _playMode not matched by the switch leaves this list empty, and the
                // PlayControl receives no card sets.
                List<CardSet> cardSets = new List<CardSet>();

                // Get card sets to play based on _playMode
                switch (_playMode)
                {
                    case PlayMode.Single:
                        // Use the selected CardSet.
                        cardSets.Add(_cardSet);
                        break;

                    case PlayMode.Selected:
                        // Use the CardSets selected in the storage browser.
                        cardSets = StorageBrowser.GetSelectedCardSets();
                        break;

                    case PlayMode.All:
                        // Use all CardSets in storage browser.
                        cardSets = StorageBrowser.GetAllCardSets();
                        break;
                }

                _playControl = new PlayControl();
                // The PlayControl is inserted at position 1 of MainContainer's children, after the
                // first child.
                App.Instance.MainPage.MainContainer.Children.Insert(1, _playControl);
                _playControl.BtnEndPlay.Click += new RoutedEventHandler(BtnEndPlay_Click);
                _playControl.SetCardSets(cardSets);
                // Focus goes to the PlayControl so keyboard input reaches it straight away.
                _playControl.Focus();
            }

            StoryboardCurtainOut.Begin();
        }

        private void StoryboardHideStorage_Completed(object sender, EventArgs e)
        {

        }

        private void StoryboardShowStorage_Completed(object sender, EventArgs e)
        {

        }

        private void GridSplitter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        void ListBoxCard_Drop(object sender, DragEventArgs e)
        {
            // sender may not be a CardFaceDesigner, in which case null is passed and the import
            // falls back to the active or front designer in AddCardFaceDesignerElement.
            this.DropFiles(sender as CardFaceDesigner, e);
        }

        void ListBoxBack_Drop(object sender, DragEventArgs e)
        {
            this.DropFiles(sender as CardFaceDesigner, e);
        }

        /// <summary>
        /// The chosen brush applies only to the text selection of a RichTextBox that is the active
        /// designer's selected element. Focus returns to it through the dispatcher, after the
        /// picker has finished handling the change.
        /// </summary>
        private void RBoxBrushPicker_SelectedBrushChanged(object sender, SelectedBrushEventArgs e)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    rtb.Selection.ApplyPropertyValue(Inline.ForegroundProperty, e.SelectedBrush);
                    Dispatcher.BeginInvoke(() => rtb.Focus());
                }
            }
        }

        private void ColorPicker_DropDownClosed(object sender, EventArgs e)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                    Dispatcher.BeginInvoke(() => rtb.Focus());
            }
        }

        /// <summary>
        /// When the drag source is a ContentControl, a cue showing its DataContext in the same
        /// template is built. The DataContext, which is the card, is wrapped in a DragDropOperation
        /// payload. The query is answered true and handled whether or not that branch ran.
        /// </summary>
        private void ListBoxCard_DragQuery(object sender, DragDropQueryEventArgs e)
        {
            ContentControl source = e.Options.Source as ContentControl;

            if (e.Options.Status == DragStatus.DragQuery && source != null)
            {
                DragVisualCue visualCue = RadDragAndDropManager.GenerateVisualCue(e.Options.Source);

                visualCue.HorizontalAlignment = HorizontalAlignment.Left;
                visualCue.Content = e.Options.Source.DataContext;
                visualCue.ContentTemplate = source.ContentTemplate;

                e.Options.DragCue = visualCue;

                e.Options.Payload = new DragDropOperation() { Payload = e.Options.Source.DataContext };
            }

            e.QueryResult = true;
            e.Handled = true;
        }

        /// <summary>
        /// The order of events is ListBoxCard_DropInfo on DropComplete, which inserts the card, and
        /// then this DragComplete step, which removes the old entry. With Card_Collection as
        /// ItemsSource, both steps also reach _cardSet through Card_Collection_CollectionChanged.
        /// </summary>
        private void ListBoxCard_DragDrop(object sender, DragDropEventArgs e)
        {
            // Go to source's parent and remove the card
            if (e.Options.Status == DragStatus.DragComplete)
            {
                // On completion the card's old entry, the one the dragged container shows, is
                // removed from the ItemsSource of the list it was dragged from.
                // ListBoxCard_DropInfo has already inserted it at the destination, so the drag
                // amounts to a move.
                ItemsControl sourceItemsControl = ControlExtensions.FindItemsControlParent(e.Options.Source);
                IList source = sourceItemsControl.ItemsSource as IList;

                // The index comes from the dragged container, not from the card object.
                source.RemoveAt(sourceItemsControl.ItemContainerGenerator.IndexFromContainer(e.Options.Source));
            }
        }

        /// <summary>
        /// The first block accepts any ListBoxItem as a target. The next block also records whether
        /// the drop falls before or after that item.
        /// </summary>
        private void ListBoxCard_DropTargetQuery(object sender, DragDropQueryEventArgs e)
        {
            FrameworkElement destination = e.Options.Destination;

            if (e.Options.Status == DragStatus.DropDestinationQuery && destination is ListBoxItem)
            {
                e.QueryResult = true;
                e.Handled = true;
            }

            DragDropOperation data = e.Options.Payload as DragDropOperation;

            if (e.Options.Status == DragStatus.DropDestinationQuery && destination is ListBoxItem && data != null)
            {
                // Dropping an item on itself keeps the acceptance already set above and records no
                // drop position.
                if (e.Options.Source == e.Options.Destination)
                    return;

                // Get the absolute position of the destination element on the page
                Point destinationPosition = destination.TransformToVisual(null).Transform(new Point());

                // Get the precise point for the drop
                Point point = e.Options.CurrentDragPoint;

                // The drop point is measured from the item's top against half its height. Example:
                // an item at Y 100 with height 40 gives Before for a pointer at 115 (15 < 20) and
                // After for one at 125 (25 >= 20).
                data.DropPosition = point.Y - destinationPosition.Y < destination.ActualHeight / 2 ? DropPosition.Before : DropPosition.After;
                e.QueryResult = true;
                e.Handled = true;
            }
            else if (e.Options.Status == DragStatus.DropDestinationQuery && destination is ListBox && data != null)
            {
                ListBox listBoxDestination = destination as ListBox;

                // A ListBox with no ItemsSource has nowhere to insert, so the drop is refused.
                if (listBoxDestination.ItemsSource == null)
                {
                    e.QueryResult = false;
                    e.Handled = true;
                    return;
                }

                IEnumerable<object> itemsSource = listBoxDestination.ItemsSource.Cast<object>();

                // Dropping on the list's empty area appends the card. When the dragged card is
                // already the last item, that would change nothing, so the drop is refused.
                if (itemsSource.Any() && itemsSource.Last() == data.Payload)
                {
                    e.QueryResult = false;
                }
                else
                {
                    e.QueryResult = true;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// The indicator is the element named DropPositionIndicator inside the ListBox's first
        /// visual child. It is revealed through a visual state and moved with a TranslateTransform,
        /// and the same handler performs the insert on DropComplete.
        /// </summary>
        private void ListBoxCard_DropInfo(object sender, DragDropEventArgs e)
        {
            FrameworkElement destination = e.Options.Destination;

            // Show the indicator next to the item under the mouse
            if (e.Options.Status == DragStatus.DropPossible && destination is ListBoxItem)
            {
                ListBox tmpList = ControlExtensions.FindItemsControlParent(destination) as ListBox;
                VisualStateManager.GoToState(tmpList, VisualStates.StateVisible, false);
                FrameworkElement dropPositionIndicator = (VisualTreeHelper.GetChild(tmpList, 0) as FrameworkElement).FindName("DropPositionIndicator") as FrameworkElement;

                DragDropOperation data = e.Options.Payload as DragDropOperation;

                // Adjust the indicator position according to drop position
                if (data != null)
                {
                    // The item's top is taken relative to its visual parent. The indicator sits at
                    // that top for Before, or at top plus the item's height for After.
                    Point point = destination.TransformToVisual(VisualTreeHelper.GetParent(destination) as UIElement).Transform(new Point());
                    double offset = data.DropPosition == DropPosition.Before ? point.Y : point.Y + destination.ActualHeight;
                    dropPositionIndicator.RenderTransform = new TranslateTransform() { Y = offset };
                }

                e.Handled = true;
            }

            // Show the indicator below the last item
            if (e.Options.Status == DragStatus.DropPossible && destination is ListBox)
            {
                ListBox tmpList = destination as ListBox;
                VisualStateManager.GoToState(tmpList, VisualStates.StateVisible, false);
                FrameworkElement dropPositionIndicator = (VisualTreeHelper.GetChild(tmpList, 0) as FrameworkElement).FindName("DropPositionIndicator") as FrameworkElement;

                // The panel's ActualHeight is the bottom of the last item, which is where an
                // appended card will appear.
                FrameworkElement itemsHost = ControlExtensions.GetTemplateChild<FrameworkElement>(tmpList, VisualStates.StateDropPositionIndicator);
                Panel panel = VisualTreeHelper.GetChild(itemsHost, 0) as Panel;

                if (panel != null)
                {
                    double height = panel.ActualHeight;
                    dropPositionIndicator.RenderTransform = new TranslateTransform() { Y = height };
                }
            }

            // Remove the indicator once the drop is over
            if (e.Options.Status == DragStatus.DropImpossible || e.Options.Status == DragStatus.DropCancel || e.Options.Status == DragStatus.DropComplete)
            {
                // The destination may be the ListBox itself or one of its items. In either case
                // its ListBox is found so the indicator can be hidden.
                ListBox tmpList = destination as ListBox;
                if (tmpList == null)
                    tmpList = ControlExtensions.FindItemsControlParent(e.Options.Destination) as ListBox;
                VisualStateManager.GoToState(tmpList, VisualStates.StateHidden, false);
            }

            // Insert the card before or after the item it was dropped on
            if (e.Options.Status == DragStatus.DropComplete && destination is ListBoxItem)
            {
                ListBox listBox = ControlExtensions.FindItemsControlParent(e.Options.Destination) as ListBox;
                IList itemsSource = listBox.ItemsSource as IList;
                int index = itemsSource.IndexOf(e.Options.Destination.DataContext);
                DragDropOperation data = e.Options.Payload as DragDropOperation;

                // Example: dropping After the item at index 3 inserts at 4; dropping Before it
                // inserts at 3.
                int insertIndex = data.DropPosition == DropPosition.Before ? index : index + 1;
                itemsSource.Insert(insertIndex, data.Payload);

                // Selection is deferred until the ListBox has created a container for the inserted
                // card.
                listBox.Dispatcher.BeginInvoke(() => listBox.SelectedIndex = insertIndex);
            }
            // Append the card when dropped on the list itself
            else if (e.Options.Status == DragStatus.DropComplete && destination is ListBox)
            {
                ListBox listBox = destination as ListBox;
                IList itemsSource = listBox.ItemsSource as IList;
                DragDropOperation data = e.Options.Payload as DragDropOperation;

                itemsSource.Add(data.Payload);

                // The new last index is read when the deferred call runs, after the Add has raised
                // the count.
                listBox.Dispatcher.BeginInvoke(() => listBox.SelectedIndex = itemsSource.Count - 1);
            }
        }

        private void BtnMoveCard_Click(object sender, RoutedEventArgs e)
        {
            // The dialog reuses StorageBrowser's tree ItemsSource and the application-level
            // storage styles, so it lists the same nodes. Move stores the selected node in Tag;
            // closing any other way leaves Tag null. MoveCardWindow_Closed acts only when Tag
            // holds a CardSet.
            RadWindow radWnd = new RadWindow() { Width = 400, Height = 600 };
            radWnd.Closed += MoveCardWindow_Closed;
            radWnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Grid grid = new Grid();
            radWnd.Content = grid;
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            TreeView tv = new TreeView();
            tv.ItemsSource = StorageBrowser.TreeViewStorage.ItemsSource;
            tv.ItemContainerStyle = (Style)Application.Current.Resources["StorageTreeViewItemStyle"];
            tv.ItemTemplate = (DataTemplate)Application.Current.Resources["StorageTreeViewItemTemplate"];
            grid.Children.Add(tv);

            Button button = new Button();
            button.Content = "Move";
            button.HorizontalAlignment = HorizontalAlignment.Center;
            button.Click += (s1, e1) =>
            {
                radWnd.DialogResult = true;
                radWnd.Tag = tv.SelectedItem;
                radWnd.Close();
            };
            Grid.SetRow(button, 1);
            grid.Children.Add(button);

            radWnd.ShowDialog();
        }

        /// <summary>
        /// Nothing happens unless the node chosen in the dialog is a CardSet, for example when
        /// nothing was selected or the window was just closed.
        /// </summary>
        private void MoveCardWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            FrameworkElement window = sender as FrameworkElement;
            CardSet targetCardSet = window.Tag as CardSet;

            if (targetCardSet == null)
                return;

            // A copy is taken because removing cards from Card_Collection changes the live
            // selection.
            Card[] cards = new Card[ThumbnailList.SelectedCards.Count];
            ThumbnailList.SelectedCards.CopyTo(cards, 0);

            foreach (Card card in cards)
            {
                // The card is removed from _cardSet here, so the handler is detached for the
                // collection Remove. The card is appended at the end of the target set (index
                // Cards.Count()) and its CardSet reference is pointed at the target.
                _cardSet.RemoveCard(card);
                Card_Collection.CollectionChanged -= Card_Collection_CollectionChanged;
                Card_Collection.Remove(card);
                targetCardSet.InsertCard(card, targetCardSet.Cards.Count(), true);
                card.CardSet = targetCardSet;
                Card_Collection.CollectionChanged += Card_Collection_CollectionChanged;
                UpdateCardIndex();
            }
        }

        private void TextBlockCardViewPlaceholder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AddCard();
        }

        private void CardBackFacePane_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DesignerSelectionChanged(DesignerBack);
        }

        private void CardFrontPane_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DesignerSelectionChanged(DesignerFront);
        }

        private void ButtonConvert_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file is opened and immediately released; a cancelled dialog yields null.
            FileStream fileStream = BrowseForFile(Utilities.Resources.StringBrowseAllFileFilter);
            if (fileStream != null)
                fileStream.Dispose();
        }

        private void CardFrontPane_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateFrontClip(e.NewSize);
        }

        private void CardBackFacePane_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateBackClip(e.NewSize);
        }

        /// <summary>
        /// The clip rectangle follows the pane's new size, so designer content past the pane's
        /// edges is not drawn.
        /// </summary>
        private void UpdateFrontClip(Size size)
        {
            FrontClipRect.Rect = new Rect(0, 0, size.Width, size.Height);
        }

        private void UpdateBackClip(Size size)
        {
            BackClipRect.Rect = new Rect(0, 0, size.Width, size.Height);
        }

        /// <summary>
        /// Pushes the current selection to the delete command, then either shows the selected
        /// card's faces or recovers a selection.
        /// </summary>
        public void UpdateCardSelection()
        {
            Card selectedCard = ThumbnailList.ListBoxCardThumbnails.SelectedItem as Card;
            int selectedCount = ThumbnailList.ListBoxCardThumbnails.SelectedItems.Count;

            (Resources[Utilities.Resources.StringDeleteCard] as DeleteCardCommand).SelectedCards = ThumbnailList.ListBoxCardThumbnails.SelectedItems;

            if (selectedCount > 0)
            {
                _thumbListIndex = ThumbnailList.ListBoxCardThumbnails.SelectedIndex;

                CardViewPlaceholder.Visibility = Visibility.Collapsed;
                CardView.Visibility = Visibility.Visible;

                // Each designer edits the selected card's own face canvas directly. With several
                // cards selected, SelectedItem is the one shown.
                DesignerFront.Canvas = selectedCard.FrontFace.Canvas;
                DesignerBack.Canvas = selectedCard.BackFace.Canvas;
                return;
            }

            // With nothing selected, both designers are detached from any canvas before a fallback
            // card is chosen.
            DesignerFront.Canvas = null;
            DesignerBack.Canvas = null;

            IList<Card> cards = (_cardSet != null) ? _cardSet.Cards : null;

            // While LoadCardSet is swapping ItemsSource, _ignoreCardSetChanged is true and no
            // fallback selection is made. Example after a delete: with _thumbListIndex 2 and six
            // cards left, the card now at index 2 is selected. With _thumbListIndex 5 and five
            // cards left, ElementAtOrDefault gives null and the last card is selected.
            if (!_ignoreCardSetChanged && cards != null && cards.Count > 0)
            {
                Card deferedSelect = null;
                if (_thumbListIndex.HasValue)
                    deferedSelect = cards.ElementAtOrDefault(_thumbListIndex.Value);

                if (deferedSelect != null)
                    ThumbnailList.ListBoxCardThumbnails.SelectedItem = deferedSelect;
                else
                    ThumbnailList.ListBoxCardThumbnails.SelectedItem = cards.Last();
                return;
            }

            // Reached only when no card can be selected: no set, an empty set, or a load in
            // progress.
            CardViewPlaceholder.Visibility = Visibility.Visible;
            CardView.Visibility = Visibility.Collapsed;
        }

        public void UpdateLoadedCardSetPath(CardSet cardSet)
        {
            // The title bar's path panel is shown only while a set is loaded, and its label binds
            // to that set.
            App.Instance.MainPage.TitleBar.PanelLoadedCardSetPath.Visibility = cardSet != null ? Visibility.Visible : Visibility.Collapsed;
            App.Instance.MainPage.TitleBar.TxtBlockTitlebarLabel.DataContext = cardSet;
        }

        CardSet _cardSet = null;
        /// <summary>
        /// Width of the storage column captured when the tray is hidden; ShowStorageBrowser(true)
        /// reads it.
        /// </summary>
        double? _trayWidth;
        /// <summary>
        /// True only inside LoadCardSet while the list's ItemsSource is being replaced;
        /// UpdateCardSelection then skips its fallback selection.
        /// </summary>
        bool _ignoreCardSetChanged;
        /// <summary>
        /// The RichTextBox whose SelectionChanged currently drives the font controls;
        /// OnElementSelected switches the subscription.
        /// </summary>
        RichTextBox _selectedRichTextBox;
        List<SolidColorBrush> _brushes;
        LicenseCode _licenseCode;

        /// <summary>
        /// An observable copy of _cardSet.Cards bound to the thumbnail list. Its Add and Remove
        /// changes are mirrored into _cardSet unless the handler is detached.
        /// </summary>
        ObservableCollection<Card> Card_Collection;

        PlayMode _playMode;

        PlayControl _playControl;




        private void SelectedCardSetChanged(object sender, SelectedCardSetChangedEventArgs e)
        {
            SetCardSet(e.CardSet, e.SelectFirstCard);
        }

        /// <summary>
        /// IsLoaded is cleared on the outgoing set and set on the incoming one, so only the current
        /// set is marked loaded. A null set unloads everything.
        /// </summary>
        private void SetCardSet(CardSet aCardSet, bool aSelectFirstCard)
        {
            if (_cardSet != null)
                _cardSet.IsLoaded = false;

            _cardSet = aCardSet;

            if (_cardSet != null)
                _cardSet.IsLoaded = true;

            LoadCardSet(aSelectFirstCard);
        }

        private void LoadCardSet(bool aSelectFirstCard)
        {
            IList<Card> cards = (_cardSet == null) ? null : _cardSet.Cards;
            _thumbListIndex = null;

            // The guard stays on for the ItemsSource swap, which can empty the selection and call
            // UpdateCardSelection for the old or new list.
            _ignoreCardSetChanged = true;

            if (Card_Collection != null)
            {
                // The old collection's handler is detached so later edits to it can no longer
                // reach _cardSet.
                Card_Collection.CollectionChanged -= Card_Collection_CollectionChanged;
                Card_Collection = null;
            }

            if (cards != null)
            {
                // A new ObservableCollection copies the set's cards. From here on, edits reach
                // _cardSet only through the CollectionChanged handler.
                Card_Collection = new ObservableCollection<Card>(cards);
                Card_Collection.CollectionChanged += Card_Collection_CollectionChanged;
            }

            // The thumbnails number their cards through the converter, so it gets the cards first.
            (Resources[Utilities.Resources.StringCardThumbnailItemIndexConverter] as CardThumbnailItemIndexConverter).Cards = cards;
            ThumbnailList.ListBoxCardThumbnails.ItemsSource = Card_Collection;

            _ignoreCardSetChanged = false;

            // Deferred so the ListBox has generated items for the new source. Without
            // aSelectFirstCard, it only scrolls to whatever is selected already.
            ThumbnailList.ListBoxCardThumbnails.Dispatcher.BeginInvoke
            (
                () =>
                {
                    if (aSelectFirstCard)
                        ThumbnailList.ListBoxCardThumbnails.SelectedItem = (cards != null && cards.Count > 0) ? cards.First() : null;

                    ThumbnailList.ListBoxCardThumbnails.ScrollIntoView(ThumbnailList.ListBoxCardThumbnails.SelectedItem);
                }
            );

            CardSetPlaceholder.Visibility = (_cardSet != null) ? Visibility.Collapsed : Visibility.Visible;
            CardEditPanel.Visibility = (_cardSet != null) ? Visibility.Visible : Visibility.Collapsed;
            UpdateLoadedCardSetPath(_cardSet);
        }

        /// <summary>
        /// Only Add and Remove are forwarded, and only the first item of each change, which matches
        /// the single-item Add, Insert and Remove calls made on Card_Collection. Other actions
        /// leave _cardSet unchanged. UpdateCardIndex then renumbers the thumbnails.
        /// </summary>
        void Card_Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    // Insert the card into the loaded card set.
                    _cardSet.InsertCard(e.NewItems[0] as Card, e.NewStartingIndex, false);
                    UpdateCardIndex();
                    break;

                case NotifyCollectionChangedAction.Remove:
                    _cardSet.RemoveCard(e.OldItems[0] as Card, e.OldStartingIndex);
                    UpdateCardIndex();
                    break;
            }
        }



        /** this function will change the view to the correct card face designer,
        where current user is working **/
        private void DesignerSelectionChanged(CardFaceDesigner designer)
        {
            // unselect previous element
            if (_cardFaceDesigner != designer)
            {
                // The previous designer's selected element is cleared so only one face has a
                // selected element at a time.
                if (_cardFaceDesigner != null)
                    _cardFaceDesigner.SelectedElement = null;
                _cardFaceDesigner = designer;
            }
        }

        /// <summary>
        /// Each dropped file is routed by extension to the image or media import; files that match
        /// neither are skipped. Each stream is closed as soon as its import call returns.
        /// </summary>
        private void DropFiles(CardFaceDesigner designer, DragEventArgs e)
        {
            IDataObject data = e.Data;
            FileInfo[] fileList = (FileInfo[])data.GetData(DataFormats.FileDrop);
            Stream stream;

            foreach (FileInfo file in fileList)
            {
                if (IsImageFile(file.Extension))
                {
                    using (stream = file.OpenRead())
                        ImportImage(stream, designer);
                }
                else if (IsMediaFile(file.Extension))
                {
                    using (stream = file.OpenRead())
                        ImportMedia(stream, designer);
                }
            }
        }

        /// <summary>
        /// Media and image detection looks only at the extension string, never at file content.
        /// </summary>
        bool IsMediaFile(string extension)
        {
            // Extensions are compared without regard to case, so ".WMV" matches as well as ".wmv".
            return extension.Equals(".wmv", StringComparison.InvariantCultureIgnoreCase)
                || extension.Equals(".mp4", StringComparison.InvariantCultureIgnoreCase)
                || extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase);
        }

        bool IsImageFile(string extension)
        {
            return extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase)
                || extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase)
                || extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase);
        }

        void ImportSucceeded(ImageSource source)
        {
            ImportSucceeded(source, true);
        }

        void ImportBackFaceSucceeded(ImageSource source)
        {
            ImportSucceeded(source, false);
        }

        /// <summary>
        /// With no card selected, the imported thumbnail is dropped. Otherwise it is set on the
        /// front or back face, and both the face and the card are marked dirty.
        /// </summary>
        void ImportSucceeded(ImageSource source, bool frontFace)
        {
            if (ThumbnailList.ListBoxCardThumbnails.SelectedItem == null)
                return;

            CardFace cardFace = frontFace ? ThumbnailList.SelectedCard.FrontFace : ThumbnailList.SelectedCard.BackFace;
            cardFace.Thumbnail = source;
            cardFace.IsDirty = true;
            ThumbnailList.SelectedCard.IsDirty = true;
        }

        private void AssetSelectedAsBackground(FrameworkElement element)
        {
            AssetSelectedAsBackground(DesignerFront, element);
        }

        private void AssetSelectedAsBackFaceBackground(FrameworkElement element)
        {
            AssetSelectedAsBackground(DesignerBack, element);
        }

        private void Designer_SelectedElementChanged(object sender, EventArgs e)
        {
            CardFaceDesigner designer = (CardFaceDesigner)sender;
            AssetSelectedAsBackground(designer, designer.SelectedElement);
        }

        /// <summary>
        /// Makes the designer active, clears the previous designer's selection, refreshes the font
        /// ribbon for the element, then tells the insert and asset ribbon groups about the
        /// selection.
        /// </summary>
        private void AssetSelectedAsBackground(CardFaceDesigner designer, FrameworkElement element)
        {
            DesignerSelectionChanged(designer);
            OnElementSelected();
            RibbonGroupInsert.OnSelectedElementChanged(element);
            RibbonGroupAsset.OnDesignerSelectedElement(designer, element);
        }


        void SelectedElementChanged(object sender, RoutedEventArgs e)
        {
            UpdateFontControls();
        }

        /// <summary>
        /// Set Control visibility based on whether the currently selected element can be formatted with the RichTextBox controls.
        /// </summary>
        private void OnElementSelected()
        {
            // Unsubscribe to events from previous item, if any.
            if (_selectedRichTextBox != null)
                _selectedRichTextBox.SelectionChanged -= new RoutedEventHandler(SelectedElementChanged);

            // Subscribe to events for ranged selection change.
            _selectedRichTextBox = _cardFaceDesigner.SelectedElement as RichTextBox;

            if (_selectedRichTextBox != null)
            {
                // Only the currently selected RichTextBox is subscribed, so selection changes
                // inside it keep the bold, italic, underline, font, size and colour controls in
                // step.
                _selectedRichTextBox.SelectionChanged += new RoutedEventHandler(SelectedElementChanged);

                GroupFont.Visibility = Visibility.Visible;
            }
            else
            {
                GroupFont.Visibility = Visibility.Collapsed;
            }

            UpdateFontControls();
        }

        /// <summary>
        /// Reads the formatting of the current text selection back into the ribbon controls.
        /// Buttons are cleared when no RichTextBox is selected.
        /// </summary>
        private void UpdateFontControls()
        {
            if (_selectedRichTextBox != null)
            {
                // Change bold select state
                btnBold.IsChecked = _selectedRichTextBox.Selection.GetPropertyValue(Inline.FontWeightProperty) is FontWeight && (FontWeight)(_selectedRichTextBox.Selection.GetPropertyValue(Inline.FontWeightProperty)) == FontWeights.Bold;

                // Change italic select state
                btnItalic.IsChecked = _selectedRichTextBox.Selection.GetPropertyValue(Inline.FontStyleProperty) is FontStyle && (FontStyle)(_selectedRichTextBox.Selection.GetPropertyValue(Inline.FontStyleProperty)) == FontStyles.Italic;

                // Change underline select state
                btnUnderline.IsChecked = _selectedRichTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) is TextDecorationCollection && _selectedRichTextBox.Selection.GetPropertyValue(Inline.TextDecorationsProperty) == (object)TextDecorations.Underline;

                // Change font family
                FontFamily fontFamily = _selectedRichTextBox.Selection.GetPropertyValue(Inline.FontFamilyProperty) as FontFamily;
                if (fontFamily != null)
                {
                    // The matching font item is the one whose string Tag equals the family's
                    // Source. No match sets the selection to null.
                    ComboBoxItem cbi = CBoxFonts.Items.Cast<ComboBoxItem>().Where(i => (string)i.Tag == fontFamily.Source).FirstOrDefault();

                    CBoxFonts.SelectedItem = cbi;
                }

                // Change font size
                double? fontSize = _selectedRichTextBox.Selection.GetPropertyValue(Inline.FontSizeProperty) as double?;
                if (fontSize.HasValue)
                {
                    cmbFontSizes.SelectedItem = fontSize.Value;
                }

                // Change color of RichBoxText foreground
                var selectionColor = _selectedRichTextBox.Selection.GetPropertyValue(Inline.ForegroundProperty) as SolidColorBrush;
                if (selectionColor != null)
                {
                    // The handler is detached while the picker is updated, so showing the
                    // selection's colour does not apply that brush back onto the text.
                    ColorPicker.SelectedBrushChanged -= RBoxBrushPicker_SelectedBrushChanged;
                    ColorPicker.SelectedBrush = selectionColor;
                    ColorPicker.SelectedBrushChanged += RBoxBrushPicker_SelectedBrushChanged;
                }
            }
            else
            {
                btnBold.IsChecked = false;
                btnItalic.IsChecked = false;
                btnUnderline.IsChecked = false;
            }
        }

        /// <summary>
        /// Without a designer argument, the element goes to the active designer, or to the front
        /// one if none is active yet. It becomes the selected element, and the selected card is
        /// marked dirty, so a card must be selected.
        /// </summary>
        private void AddCardFaceDesignerElement(FrameworkElement childVisual, CardFaceDesigner designer = null)
        {
            // Add element to designer.
            if (designer == null)
                designer = _cardFaceDesigner ?? DesignerFront;

            designer.Add(childVisual);

            designer.SelectedElement = childVisual;

            ThumbnailList.SelectedCard.IsDirty = true;
        }

        /// <summary>
        /// Insert a RichTextBox (Lightweight)
        /// </summary>
        public void OnInsertTextBox()
        {
            RichTextBox richTextBox = new RichTextBox
            {
                Width = 200,
                Height = 100,
                Background = new SolidColorBrush(Colors.Transparent),
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                BorderThickness = new Thickness(0)
            };

            // The controller instance is not stored; only its construction with the RichTextBox
            // matters here.
            new RTBController(richTextBox);

            AddCardFaceDesignerElement(richTextBox);
        }

        /// <summary>
        /// Insert a new Asset (ex. image) into Assets Storage and add it to the SelectedCard.FrontFace or SelectedCard.BackFace
        /// </summary>
        /// <param name="s"></param>
        /// <param name="designer"></param>
        public void ImportImage(Stream s, CardFaceDesigner designer = null)
        {
            // A new GUID string names the stored file. When Storage.ImportFile returns false, no
            // element is added.
            Guid id = Guid.NewGuid();
            string name = id.ToString();

            if (!Storage.ImportFile(s, name))
                return;

            // File-based images pass only the storage name, while ImportImageAsset passes only a
            // URL. Both start at 200 by 120.
            ImageAsset image = new ImageAsset(null, name)
            {
                Width = 200,
                Height = 120,
            };

            AddCardFaceDesignerElement(image, designer);
        }

        /** Adds image from URL **/
        public void ImportImageAsset(string url, CardFaceDesigner designer = null)
        {
            ImageAsset image = new ImageAsset(url, null)
            {
                Width = 200,
                Height = 120,
            };

            AddCardFaceDesignerElement(image, designer);
        }

        private void ImportMedia(Stream fileStream, CardFaceDesigner designer = null)
        {
            string id = Guid.NewGuid().ToString();
            // The player is created with the storage id before the import and is discarded if the
            // import fails.
            MediaPlayer media = new MediaPlayer(id)
            { Width = 256, Height = 192 };

            // import media into the storage
            if (!Storage.ImportFile(fileStream, id))
                return;

            AddCardFaceDesignerElement(media, designer);
        }

        /** Adds video through a file reference **/
        public void OnInsertMediaFromFile()
        {
            // importing media file through the file browser
            FileStream fileStream = BrowseForFile(Utilities.Resources.StringBrowseWMVMP4FileFilter);

            if (fileStream == null)
                return;

            // This caller closes the stream after the import.
            ImportMedia(fileStream);
            fileStream.Dispose();
        }

        /** Adds a video through a url **/
        public void OnInsertMediaFromUrl()
        {
            PromptWindow prompt = new PromptWindow()
            {
                Title = "Url:",
                Question = Utilities.Resources.MediaURL_WMV,
            };

            // The prompt is not modal, so the element is added in the Closed handler once the
            // prompt has been dismissed.
            prompt.Closed += OnImportMediaFromUrl;
            prompt.Show();
        }

        private void OnImportMediaFromUrl(object sender, EventArgs e)
        {
            PromptWindow pw = sender as PromptWindow;
            string link = pw.Answer;

            // A blank or whitespace answer adds nothing. UriKind.RelativeOrAbsolute lets relative
            // text through as well as absolute addresses.
            if (!string.IsNullOrWhiteSpace(link))
            {
                AddCardFaceDesignerElement(new MediaPlayer(new Uri(link, UriKind.RelativeOrAbsolute))
                { Width = 256, Height = 192 });
            }
        }

        /// <summary>
        /// The using block closes the chosen file after import. A cancelled dialog returns null,
        /// and the method exits inside the block.
        /// </summary>
        public void OnInsertImageFromFile()
        {
            // importing image file through the file browser
            using (FileStream fileStream = BrowseForFile(Utilities.Resources.StringBrowseImageFileFilter))
            {
                if (fileStream == null)
                    return;

                ImportImage(fileStream);
            }
        }

        public void OnInsertImageFromUrl()
        {
            // prompt for the URL
            PromptWindow prompt = new PromptWindow()
            {
                Title = "Url:",
                Question = Utilities.Resources.MediaURL_PNG,
            };
            prompt.Closed += OnImportImageFromUrl;
            prompt.Show();
        }

        void OnImportImageFromUrl(object sender, EventArgs e)
        {
            PromptWindow pw = sender as PromptWindow;
            string link = pw.Answer;

            // Image URLs are referenced directly through ImportImageAsset and are not copied into
            // Storage.
            if (!string.IsNullOrWhiteSpace(link))
                ImportImageAsset(link);
        }

        /// <summary>
        /// The element is given a fixed address and starts playing as soon as it has loaded.
        /// </summary>
        private void MediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MediaElement).Source = new Uri("http://media.example/intro.wmv");
            (sender as MediaElement).Play();
        }




        #region Edit RichTextBox

        /// <summary>
        /// The function to change font size
        /// </summary>
        private void FontSize_Changed(double fontSize)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    // The size applies only to the current text selection, and focus goes back to
                    // the box so editing can continue.
                    rtb.Selection.ApplyPropertyValue(Inline.FontSizeProperty, fontSize);
                    rtb.Focus();
                }
            }
        }



        /// <summary>
        /// Same as FontSize_Changed() but for FontFamily
        /// </summary>
        /// <param name="fontFamily"></param>
        private void FontFamily_Changed(FontFamily fontFamily)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    rtb.Selection.ApplyPropertyValue(Inline.FontFamilyProperty, fontFamily);
                    rtb.Focus();
                }
            }
        }

        #region events to the edit ribbon controls(Except controls in card ribbon insert controls)

        private void cmbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each font item carries its family name as a string Tag, which becomes the new
            // FontFamily.
            if (e.AddedItems.Count > 0)
                FontFamily_Changed(new FontFamily((string)(e.AddedItems[0] as ComboBoxItem).Tag));
        }

        private void cmbFontSizes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The size items hold plain double values, the same kind UpdateFontControls assigns as
            // SelectedItem, so SelectedValue is cast to double.
            if (e.AddedItems.Count > 0)
                FontSize_Changed((double)(cmbFontSizes.SelectedValue));
        }

        void cmbFontColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    // Only the first added item is used, and it must be a Brush.
                    rtb.Selection.ApplyPropertyValue(Inline.ForegroundProperty, (Brush)(e.AddedItems[0]));
                    rtb.Focus();
                }
            }
        }

        private void ButtonBold_Checked(object sender, RoutedEventArgs e)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    // Only the checked state applies formatting here: bold or underline is applied
                    // to the selection.
                    rtb.Selection.ApplyPropertyValue(Inline.FontWeightProperty, FontWeights.Bold);
                    rtb.Focus();
                }
            }
        }

        private void ButtonUnderLine_Checked(object sender, RoutedEventArgs e)
        {
            if (_cardFaceDesigner != null)
            {
                RichTextBox rtb = _cardFaceDesigner.SelectedElement as RichTextBox;
                if (rtb != null)
                {
                    rtb.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, TextDecorations.Underline);
                    rtb.Focus();
                }
            }
        }

        #endregion

        #endregion


        /// <summary>
        /// Open browse window and load the file into FileStream
        /// </summary>
        public static FileStream BrowseForFile(string filter)
        {
            // Only a single file can be picked. ShowDialog returns a nullable bool, so true ==
            // selects only an explicit confirmation. The caller owns the returned stream and must
            // dispose it; null means the dialog was cancelled.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = false;
            dialog.Filter = filter;

            if (true == dialog.ShowDialog())
            {
                return dialog.File.OpenRead();
            }

            return null;
        }

        /// <summary>
        /// ListBoxCard_DragQuery creates this carrier with the dragged card.
        /// ListBoxCard_DropTargetQuery records the drop position on it, and ListBoxCard_DropInfo
        /// reads both.
        /// </summary>
        public class DragDropOperation
        {
            public DropPosition DropPosition { get; set; }

            public object Payload { get; set; }
        }

        public enum DropPosition
        {
            After = 0,
            Before = 1,
            Inside = 2,
        }

        /// <summary>
        /// Selects which card sets StoryboardCurtainIn_Completed hands to the PlayControl: the
        /// loaded set, the sets selected in the storage browser, or all of them.
        /// </summary>
        public enum PlayMode
        {
            Single = 0,
            Selected = 1,
            All = 2,
        }
    }
}
