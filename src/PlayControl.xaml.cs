using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
namespace GradFlash {
    public partial class PlayControl:UserControl {
        List<Card> cardCollection;

        #region Member variables for play mode only
        List<int> PlayIndexCollection;
        int PlayIndex;
        DispatcherTimer ProgressBarClockTimer;
        DispatcherTimer FlipTimer;
        int NumCorrect;
        int NumNew;
        int NumMissed;
        #endregion

        private GotoCardDialog gotoCardDialog;
        private bool firstSideShowing;

        public PlayControl() {
            InitializeComponent();
            cardCollection = new List<Card>();
            ProgressBarClockTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 1) };
            ProgressBarClockTimer.Tick += ProgressBarClockTimer_Tick;
            ShowAdvanceDelay();
            TxtAdvanceDelay.TextChanged += (sender, e) => {
                int delay;
                if(int.TryParse(TxtAdvanceDelay.Text, out delay) && delay > 0)
                    Settings.Instance.AdvanceDelay = delay;
            };
            gotoCardDialog = new GotoCardDialog();
            spNormalViewSelection.Visibility = spNormalButtons.Visibility = Settings.Instance.PlayMode ? Visibility.Visible : Visibility.Collapsed;
            spSpacedButtons.Visibility = spReview.Visibility = ReviewMissedCheckBox.Visibility = Settings.Instance.PlayMode ? Visibility.Collapsed : Visibility.Visible;
            // StopTimers detaches both.
            Settings.Instance.PropertyChanged += Settings_PropertyChanged;
            Settings.Instance.PropertyChanged += Play_Updated;
        }

        /// <summary>
        /// Shows the advance delay in its box (unless it holds it, so typing is not disturbed) and
        /// makes it the clock bar's maximum.
        /// </summary>
        private void ShowAdvanceDelay() {
            int delay = Settings.Instance.AdvanceDelay, shown;
            ProgressBarClock.Maximum = delay;
            if(!int.TryParse(TxtAdvanceDelay.Text, out shown) || shown != delay)
                TxtAdvanceDelay.Text = delay.ToString();
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "AdvanceDelay")
                ShowAdvanceDelay();
        }

        public Canvas CardFaceCanvas {
            get { return GetValue(CardFaceCanvasProperty) as Canvas; }
            set { SetValue(CardFaceCanvasProperty, value); }
        }

        public static readonly DependencyProperty CardFaceCanvasProperty = DependencyProperty.Register("CardFaceCanvas", typeof(Canvas), typeof(PlayControl), new PropertyMetadata(null, new PropertyChangedCallback(CardFaceCanvas_Changed)));

        private static void CardFaceCanvas_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
        }
        
        #region Methods common to both modes (Play and Review)
        /// <summary>
        /// Stops and releases the flip timer and the progress bar timer.
        /// </summary>
        public void StopTimers() {
            if(FlipTimer != null) {
                FlipTimer.Stop();
                FlipTimer = null;
            }

            if(ProgressBarClockTimer != null) {
                ProgressBarClockTimer.Stop();
                ProgressBarClockTimer = null;
            }
            Settings.Instance.PropertyChanged -= Settings_PropertyChanged;
            Settings.Instance.PropertyChanged -= Play_Updated;
        }
                
        private void LayoutRoot_KeyUp(object sender, KeyEventArgs e) {
            switch(e.Key) {
                // Key.Ctrl flips the card when released. The answer keys call both the Play and
                // the Review handlers, and each handler ignores calls made in the other mode.
                case Key.Ctrl:
                    FlipButton_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.Left:
                    btnPrev_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.Right:
                    btnNext_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.Up:
                case Key.C:
                    BtnCorrect_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.Down:
                case Key.M:
                case Key.W:
                    BtnIncorrect_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.F:
                    BtnFail_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.O:
                    BtnOK_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.G:
                    BtnGood_Click(null, null);
                    e.Handled = true;
                    break;
                case Key.E:
                    BtnExcellent_Click(null, null);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts playing: shows the progress bar, switches the play button to pause and
        /// starts the timer that advances the cards and the progress bar timer.
        /// </summary>
        private void RestartFlipTimers() {
            ProgressBarClock.Visibility = Visibility.Visible;
            ImgPlay.Source = new BitmapImage(new Uri("/Resources/Pause.png", UriKind.RelativeOrAbsolute));
            ToolTipService.SetToolTip(btnPlay, "Pause");
            // The delay is read from the settings in whole seconds each time play starts, which is
            // why Play_Updated restarts the timers for a change to take effect.
            FlipTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, Settings.Instance.AdvanceDelay) };
            FlipTimer.Tick += new EventHandler(FlipTimer_Tick);
            FlipTimer.Start();
            ProgressBarClock.Value = 0;
            ProgressBarClockTimer.Start();
        }

        /// <summary>
        /// Stops the countdown of the ProgressBar and the automatic flipping of the cards,
        /// then rebuilds the play collection and the counters and shows the first card.
        /// </summary>
        private void StopFlipTimers() {
            ImgPlay.Source = new BitmapImage(new Uri("/Resources/Play.png", UriKind.RelativeOrAbsolute));
            ToolTipService.SetToolTip(btnPlay, "Play");
            ProgressBarClock.Visibility = Visibility.Collapsed;

            if(FlipTimer != null) {
                FlipTimer.Stop();
                FlipTimer = null;
                // ProgressBarClockTimer is only stopped when FlipTimer exists, because both are
                // started together in RestartFlipTimers.
                ProgressBarClockTimer.Stop();
            }

            RebuildPlayCollection();
            InitializeSummaryView();
            SetCardIndexTo(0);
        }


        /// <summary>
        /// Sets the collection of card sets used by the playtab.
        /// </summary>
        /// <param name="cardSets"></param>
        public void SetCardSets(List<CardSet> cardSets) {
            // The collection is emptied in place, which keeps the same list bound as the
            // DataContext.
            cardCollection.Clear();
            foreach(CardSet cs in cardSets) {
                foreach(Card c in cs.Cards) {
                    cardCollection.Add(c);
                }
            }
            this.DataContext = cardCollection;

            RebuildPlayCollection();
            InitializeSummaryView();
            // The play collection and the counters must be rebuilt before a card is shown, because
            // SetCardIndexTo indexes into the new collection.
            SetCardIndexTo(0);
        }

        /// <summary>
        /// Rebuilds the play collection for the current mode without shuffling.
        /// </summary>
        private void RebuildPlayCollection() {
            if(Settings.Instance.PlayMode)
                SetupForPlayMode(false);
            else
                SetupForReviewMode(false);
        }
        /// <summary>
        /// Rebuilds and shuffles the play collection for the current mode and shows the first card.
        /// </summary>
        private void btnShuffle_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                SetupForPlayMode(true);
            else
                SetupForReviewMode(true);

            SetCardIndexTo(0);
        }
        /// <summary>
        /// Chooses the cards included in the play collection in Play mode, as selected in the
        /// combo box, and puts the indices of their positions in cardCollection in it.
        /// </summary>
        /// <param name="shuffle">If true, then shuffle the order of the indicies in the play collection</param>

        private void SetupForPlayMode(bool shuffle) {
            PlayIndexCollection = new List<int>();
            string selection = ((ComboBoxItem)(cbPlaySelection.SelectedValue)).Content.ToString();
            IEnumerable<Card> selected;

            if(selection == "New Only" || selection == "Not Played")
                selected = cardCollection.Where(c => c.Status == "New");
            else if(selection == "Failed Only" || selection == "Missed Only")
                selected = cardCollection.Where(c => c.Status == "Missed");
            else if(selection == "Correct Only" || selection == "Mastered only")
                selected = cardCollection.Where(c => c.Status == "Correct");
            else
                return;

            // selected is a deferred query. It is enumerated once for Count and once in the loop,
            // against the same unchanged cardCollection.
            int[] indices = new int[selected.Count()];
            int i = 0;
            foreach(Card card in selected) {
                // IndexOf returns the first equal card, so if the same card appears twice in
                // cardCollection, both entries map to one index.
                indices[i++] = cardCollection.IndexOf(card);
            }

            if(shuffle)
                indices = ShuffleArray(indices);

            PlayIndexCollection.AddRange(indices);
        }

        /// <summary>
        /// Puts the indices of the cards missed on their last viewing into the play collection.
        /// </summary>
        /// <param name="shuffle">If true, then shuffle the ordering of the indices.</param>
        private void SetupForMissedReview(bool shuffle) {
            PlayIndexCollection = new List<int>();

            // A card counts as missed when its last and next view dates fall on the same day,
            // which only UpdateCardScore sets, for answers below 4.
            IEnumerable<Card> cards = cardCollection.Where(c => c.LastViewed.HasValue && c.NextView.HasValue && c.LastViewed.Value.Date == c.NextView.Value.Date);
            int[] indices = new int[cards.Count()];
            int i = 0;
            foreach(Card card in cards) {
                indices[i++] = cardCollection.IndexOf(card);
            }
            if(shuffle)
                indices = ShuffleArray(indices);

            PlayIndexCollection.AddRange(indices);
        }

        /// <summary>
        /// Puts the indices of cards to be presented in Review mode in the play collection:
        /// only the missed cards when 'Review missed' is checked and there are any, otherwise
        /// the new cards, then the missed cards, then the cards that are due (always shuffled).
        /// </summary>
        /// <param name="shuffle">If true, then shuffle the ordering of the indices.</param>
        private void SetupForReviewMode(bool shuffle) {
            // If the missed review turns up no cards, the check box is cleared and the full review
            // collection is built instead, so the panel never stays on an empty missed list.
            if(CheckReviewMissed) {
                SetupForMissedReview(shuffle);
                if(PlayIndexCollection.Count > 0)
                    return;

                ReviewMissedCheckBox.IsChecked = false;
            }

            PlayIndexCollection = new List<int>();

            // New cards have never been viewed: both dates are null, as after
            // ResetStatusForReview.
            IEnumerable<Card> cards = cardCollection.Where(c => !c.LastViewed.HasValue && !c.NextView.HasValue);
            int[] indices = new int[cards.Count()];
            int i = 0;
            foreach(Card card in cards) {
                indices[i++] = cardCollection.IndexOf(card);
            }
            if(shuffle)
                indices = ShuffleArray(indices);

            PlayIndexCollection.AddRange(indices);

            DateTime today = DateTime.Now.Date;
            cards = cardCollection.Where(c => c.LastViewed.HasValue && c.NextView.HasValue && c.LastViewed.Value.Date == c.NextView.Value.Date);
            indices = new int[cards.Count()];
            i = 0;
            foreach(Card card in cards) {
                indices[i++] = cardCollection.IndexOf(card);
            }
            if(shuffle)
                indices = ShuffleArray(indices);

            PlayIndexCollection.AddRange(indices);

            // Due cards were last seen before today and are due today or earlier. Missed cards,
            // whose two dates are equal, are left out here; they were added in the missed group
            // above.
            cards = cardCollection.Where(c => c.LastViewed.HasValue && c.LastViewed.Value.Date < today && c.NextView.HasValue && c.NextView.Value.Date <= today && c.LastViewed.Value.Date != c.NextView.Value.Date);
            indices = new int[cards.Count()];
            i = 0;
            foreach(Card card in cards) {
                indices[i++] = cardCollection.IndexOf(card);
            }

            // The due group is always shuffled, whatever shuffle says.
            PlayIndexCollection.AddRange(ShuffleArray(indices));
        }

        /// <summary>
        /// Removes the index at the given position from the play collection.
        /// </summary>
        /// <param name="position">The position in PlayIndexCollection to remove.</param>
        private void RemovePlayIndexAt(int position) {
            PlayIndexCollection.RemoveAt(position);
        }

        /// <summary>
        /// Updates the counters of the summary bar for the current mode.
        /// </summary>
        private void InitializeSummaryView() {
            if(Settings.Instance.PlayMode)
                InitializePlaySummaryView();
            else
                InitializeReviewSummaryView();
        }

        /// <summary>
        /// Counts the new, missed, due and correct cards in Review mode and shows the counts.
        /// </summary>
        private void InitializeReviewSummaryView() {
            DateTime today = DateTime.Now.Date;
            int numNew = cardCollection.Where(c => !c.LastViewed.HasValue && !c.NextView.HasValue).Count();
            int numMissed = cardCollection.Where(c => c.LastViewed.HasValue && c.NextView.HasValue && c.LastViewed.Value.Date == c.NextView.Value.Date).Count();
            // These four filters mirror the groups that SetupForReviewMode builds. Keep them in
            // step, or the counters will not match the cards played.
            int numReview = cardCollection.Where(c => c.LastViewed.HasValue && c.LastViewed.Value.Date < today && c.NextView.HasValue && c.NextView.Value.Date <= today && c.LastViewed.Value.Date != c.NextView.Value.Date).Count();
            // Known cards have been viewed and are not due until after today.
            int numCorrect = cardCollection.Where(c => c.LastViewed.HasValue && c.LastViewed.Value.Date <= today && c.NextView.HasValue && c.NextView.Value.Date > today).Count();

            txtNew.Text = numNew.ToString();
            txtMissed.Text = numMissed.ToString();
            txtReview.Text = numReview.ToString();
            txtCorrect.Text = numCorrect.ToString();
            // Review missed can only be switched on while there are missed cards to show.
            ReviewMissedCheckBox.IsEnabled = numMissed > 0;
        }

        /// <summary>
        /// Counts the new, missed and correct cards in Play mode and shows the counts.
        /// </summary>
        private void InitializePlaySummaryView() {
            NumNew = cardCollection.Where(c => c.Status == "New").Count();
            NumMissed = cardCollection.Where(c => c.Status == "Missed").Count();
            NumCorrect = cardCollection.Where(c => c.Status == "Correct").Count();

            txtNew.Text = NumNew.ToString();
            txtMissed.Text = NumMissed.ToString();
            txtCorrect.Text = NumCorrect.ToString();
        }

        /// <summary>
        /// Swaps random pairs of entries, twice as many times as there are entries.
        /// </summary>
        private int[] ShuffleArray(int[] array) {
            // A new Random is made on each call. Calls that follow each other quickly can
            // therefore share a time-based seed and produce the same order.
            Random random = new Random();
            int count = array.Count();

            // Makes 2n random swaps of two positions, where either position may be any entry, and
            // the two may be the same. An empty or one-item array is returned unchanged.
            for(int i = 0; i < count * 2; i++) {
                int first = random.Next(0, count);
                int second = random.Next(0, count);
                int temp = array[first];
                array[first] = array[second];
                array[second] = temp;
            }

            return array;
        }

        /// <summary>
        /// Shows the requested card, wrapping around at both ends of the play collection.
        /// Shows a message when the play collection is empty.
        /// </summary>
        /// <param name="index">The card number as a position in its collection</param>
        private void SetCardIndexTo(int index) {
            // Every newly shown card starts on its first side, which may be the back when Backs
            // first is checked.
            IsFirstSideShowing = true;

            // With an empty play collection, PlayIndex is set to -1. Every handler checks for -1,
            // so the navigation, flip and answer actions do nothing until cards are available.
            if(PlayIndexCollection.Count() == 0) {
                TxtCardIndex.Text = "N/A";
                TxtCardCount.Text = "N/A";
                txtFrontBack.Text = "Empty";
                txtCardStatus.Text = "Empty";
                PlayIndex = -1;

                TextBlock message = new TextBlock();
                message.Text = "No cards to show";
                message.HorizontalAlignment = HorizontalAlignment.Center;
                message.VerticalAlignment = VerticalAlignment.Center;
                message.FontSize = 24;
                CardFaceCanvasContainer.Content = message;
                CardFaceContainer.Background = Settings.Instance.CardFrontBackground;
                return;
            }

            // Going back from the first card wraps to the last one, and going past the last wraps
            // to the first. This is why the next and previous buttons need no bounds checks of
            // their own.
            if(index < 0)
                index = PlayIndexCollection.Count() - 1;

            if(index >= PlayIndexCollection.Count())
                index = 0;

            PlayIndex = index;
            ShowCardSide();
            TxtCardIndex.Text = (PlayIndex + 1).ToString();
            TxtCardCount.Text = PlayIndexCollection.Count().ToString();

            if(Settings.Instance.PlayMode) {
                string status = cardCollection[PlayIndexCollection[PlayIndex]].Status;
                if(status == "Missed")
                    status = "Incorrect";
                txtCardStatus.Text = status;
            } else {
                txtCardStatus.Text = cardCollection[PlayIndexCollection[PlayIndex]].SpacedStatus;
            }

            // While playing, the countdown restarts for each card that is shown, so every card
            // gets the full delay.
            if(FlipTimer != null) {
                FlipTimer.Stop();
                FlipTimer.Start();
                ProgressBarClock.Value = 0;
            }
        }

        /// <summary>
        /// Shows the front or the back of the current card, depending on which side is showing
        /// and whether the backs are shown first.
        /// </summary>
        private void ShowCardSide() {
            if(ShowFrontFace) {
                ShowCard(cardCollection[PlayIndexCollection[PlayIndex]].FrontFace.GetCanvas());
                CardFaceContainer.Background = Settings.Instance.CardFrontBackground;
                txtFrontBack.Text = "Front";
            } else {
                ShowCard(cardCollection[PlayIndexCollection[PlayIndex]].BackFace.GetCanvas());
                CardFaceContainer.Background = Settings.Instance.CardBackBackground;
                txtFrontBack.Text = "Back";
            }
        }

        /// <summary>
        /// Shows a specific card side and makes its rich text read-only
        /// </summary>
        /// <param name="face">The card side to show</param>
        private void ShowCard(Canvas face) {
            CardFaceCanvasContainer.Content = face;

            // Only RichTextBoxes that are direct children of the canvas are made read-only; nested
            // ones are left as they are.
            foreach(UIElement child in face.Children) {
                var richText = child as RichTextBox;

                if(richText != null) {
                    richText.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Restarts the timers while playing so that changed settings take effect.
        /// </summary>
        void Play_Updated(object sender, PropertyChangedEventArgs e) {
            if(FlipTimer != null) {
                StopFlipTimers();
                RestartFlipTimers();
            }
        }

        /// <summary>
        /// Flips a card showing its first side. On the second side it either prompts for an
        /// answer or advances to the next card, stopping after the last one.
        /// </summary>
        void FlipTimer_Tick(object sender, EventArgs e) {
            if(PlayIndex == -1)
                return;

            // Each card gets two ticks: the first flips it, and the second answers or advances.
            if(IsFirstSideShowing) {
                ProgressBarClock.Value = 0;
                FlipButton_Click(null, null);
                return;
            }

            if(Settings.Instance.AutoPrompt) {
                Answer answer = new Answer(Settings.Instance.PlayMode);
                answer.Closed += new EventHandler(answer_Closed);
                answer.Show();
                ProgressBarClock.Value = 0;
                // Both timers pause while the answer prompt is open; answer_Closed starts them
                // again.
                FlipTimer.Stop();
                ProgressBarClockTimer.Stop();
                return;
            }

            if(PlayIndex < PlayIndexCollection.Count() - 1) {
                SetCardIndexTo(PlayIndex + 1);
                return;
            }

            StopFlipTimers();
            btnPlay.IsChecked = false;
            SetCardIndexTo(0);
        }

        /// <summary>
        /// Resumes the timers and applies the answer chosen in the prompt.
        /// </summary>
        void answer_Closed(object sender, EventArgs e) {
            // The timers are resumed before the answer is applied, so that a handler which stops
            // play can then stop them for good.
            FlipTimer.Start();
            ProgressBarClockTimer.Start();

            Answer answer = sender as Answer;
            switch(answer.Rating) {
                case -1:
                    BtnIncorrect_Click(null, null);
                    break;
                case 0:
                    BtnCorrect_Click(null, null);
                    break;
                case 1:
                    BtnFail_Click(null, null);
                    break;
                case 2:
                    BtnOK_Click(null, null);
                    break;
                case 3:
                    BtnGood_Click(null, null);
                    break;
                case 4:
                    BtnExcellent_Click(null, null);
                    break;
                default:
                    break;
            }
        }

        void ProgressBarClockTimer_Tick(object sender, EventArgs e) {
            ProgressBarClock.Value = ProgressBarClock.Value + 1;
        }

        /// <summary>
        /// Flips the card from one side to the other.
        /// </summary>

        private void FlipButton_Click(object sender, RoutedEventArgs e) {
            if(PlayIndex == -1)
                return;

            // The side only changes when this storyboard completes, so IsFirstSideShowing still
            // names the old side while the animation is running.
            StoryboardFlipToMiddle.Begin();
        }

        /// <summary>
        /// Direct the display to the next card in the collection of cards being presented.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e) {
            if(PlayIndex == -1)
                return;

            SetCardIndexTo(PlayIndex + 1);
        }
        /// <summary>
        /// Direct the display to the previous card in the collection of cards being presented.
        /// </summary>

        private void btnPrev_Click(object sender, RoutedEventArgs e) {
            if(PlayIndex == -1)
                return;

            SetCardIndexTo(PlayIndex - 1);
        }
        /// <summary>
        /// Starts or stops the automatic flipping and advancing of the cards.
        /// </summary>
        private void btnPlay_Click(object sender, RoutedEventArgs e) {
            if(PlayIndex == -1 || PlayIndexCollection.Count() == 0) {
                btnPlay.IsChecked = false;
                return;
            }

            if(btnPlay.IsChecked == true)
                RestartFlipTimers();
            else
                StopFlipTimers();
        }
#endregion

        #region methods for resetting counts to new (Review) or to unplayed (Play) state
        /// <summary>
        /// Resets the cards to their new state for the current mode.
        /// </summary>
        private void BtnResetToNew_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                ResetStatusForPlay();
            else
                ResetStatusForReview();
        }

        /// <summary>
        /// Resets the interval, the iteration, the ease factor and the last and next view
        /// dates on all cards, then rebuilds the play collection and shows the first card.
        /// </summary>
        private void ResetStatusForReview() {
            foreach(Card card in cardCollection) {
                if(card.LastViewed.HasValue) {
                    // Clearing both dates makes the card count as new. IV 2, Iteration 1 and EF
                    // 2.5 are the starting schedule values.
                    card.LastViewed = null;
                }

                if(card.NextView.HasValue) {
                    card.NextView = null;
                }

                card.IV = 2;
                card.Iteration = 1;
                card.EF = 2.5;
            }

            RebuildPlayCollection();
            InitializeSummaryView();
            SetCardIndexTo(0);
        }

        /// <summary>
        /// Resets the status of all cards to new, then rebuilds the play collection and shows
        /// the first card.
        /// </summary>
        private void ResetStatusForPlay() {
            foreach(Card card in cardCollection) {
                card.Status = "New";
            }

            RebuildPlayCollection();
            InitializeSummaryView();
            SetCardIndexTo(0);
        }
        #endregion

        #region Storyboard event handlers
        /// <summary>
        /// At the halfway point, 90 degrees, the card is edge-on. The face is swapped here and
        /// mirrored by 180 degrees on its inner projection, so after the outer turn to 180 it reads
        /// the right way round.
        /// </summary>
        private void StoryboardFlipToMiddle_Completed(object sender, EventArgs e) {
            CardFaceProjection.RotationY = 180;
            IsFirstSideShowing = !IsFirstSideShowing;
            ShowCardSide();
            StoryboardFlipFromMiddle.Begin();
        }

        private void TxtAdvanceDelay_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key == Key.Enter) {
                btnPlay.Focus();
            }
        }

        /// <summary>
        /// Both projections go back to 0, so the next flip starts from an unrotated card.
        /// </summary>
        private void StoryboardFlipFromMiddle_Completed(object sender, EventArgs e) {
            CardFaceProjection.RotationY = 0;
            PlaneProjectionBorder.RotationY = 0;
        }

        #endregion

        #region PlayEventHandlers
        /// <summary>
        /// Pushbutton indicating the user knew this card (Play mode).
        /// </summary>
        private void BtnCorrect_Click(object sender, RoutedEventArgs e) {
            if(!Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            cardCollection[PlayIndexCollection[PlayIndex]].Status = "Correct";
            string contentName = ((ComboBoxItem)(cbPlaySelection.SelectedValue)).Content.ToString();

            if(contentName == "Failed Only" || contentName == "Missed Only") {
                // In the Failed/Missed selection, a card answered correctly leaves the list.
                // Moving PlayIndex back by one makes the +1 further down land on the card that
                // slid into the removed card's position.
                PlayIndexCollection.Remove(PlayIndexCollection[PlayIndex]);
                PlayIndex--;
            }

            InitializeSummaryView();

            // Once no new cards are left, the panel switches to the missed cards. Setting
            // SelectedItem raises SelectionChanged, which rebuilds the play collection before
            // SetCardIndexTo runs here.
            if(contentName == "New Only" && NumNew == 0) {
                foreach(var item in cbPlaySelection.Items) {
                    var c = (ComboBoxItem)item;
                    if(c.Content.ToString() == "Missed Only") {
                        cbPlaySelection.SelectedItem = c;
                        break;
                    }
                }

                PlayIndex = 0;
                if(FlipTimer != null) {
                    StopFlipTimers();
                    btnPlay.IsChecked = false;
                }
                SetCardIndexTo(0);
                return;
            }

            if(FlipTimer == null) {
                SetCardIndexTo(PlayIndex + 1);
                return;
            }

            if(PlayIndex < PlayIndexCollection.Count() - 1) {
                SetCardIndexTo(PlayIndex + 1);
            } else {
                StopFlipTimers();
                btnPlay.IsChecked = false;
                SetCardIndexTo(0);
            }
        }
        /// <summary>
        /// Button indicating the user did not know the card (Play mode).
        /// </summary>

        private void BtnIncorrect_Click(object sender, RoutedEventArgs e) {
            if(!Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            cardCollection[PlayIndexCollection[PlayIndex]].Status = "Missed";
            string contentName = ((ComboBoxItem)(cbPlaySelection.SelectedValue)).Content.ToString();

            if(contentName == "Correct Only" || contentName == "Mastered only") {
                // In the Correct selection, a missed card leaves the list; the decrement keeps the
                // next advance on the card that moved up.
                PlayIndexCollection.Remove(PlayIndexCollection[PlayIndex]);
                PlayIndex--;
            }

            InitializeSummaryView();

            if(contentName == "New Only" && NumNew == 0) {
                foreach(var item in cbPlaySelection.Items) {
                    var c = (ComboBoxItem)item;
                    if(c.Content.ToString() == "Missed Only") {
                        cbPlaySelection.SelectedItem = c;
                        break;
                    }
                }

                PlayIndex = 0;
                if(FlipTimer != null) {
                    StopFlipTimers();
                    btnPlay.IsChecked = false;
                }
                SetCardIndexTo(0);
                return;
            }

            if(FlipTimer == null) {
                SetCardIndexTo(PlayIndex + 1);
                return;
            }

            if(PlayIndex < PlayIndexCollection.Count() - 1) {
                SetCardIndexTo(PlayIndex + 1);
            } else {
                StopFlipTimers();
                btnPlay.IsChecked = false;
                SetCardIndexTo(0);
            }
        }

        /// <summary>
        /// Rebuilds the play collection when another selection of cards is chosen.
        /// </summary>
        private void cbPlaySelection_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Raised while the XAML loads.
            if(cardCollection == null)
                return;
            RebuildPlayCollection();
            InitializeSummaryView();
            SetCardIndexTo(0);
            FlipButton.Focus();
        }

        /// <summary>
        /// Pushbutton indicating the user failed this card (Review mode).
        /// </summary>
        private void BtnFail_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            Card currentCard = cardCollection[PlayIndexCollection[PlayIndex]];
            UpdateCardScore(currentCard, 0);
            InitializeReviewSummaryView();

            // When playing by hand, Next wraps around to the first card. While the timer runs,
            // play instead stops after the last card.
            if(FlipTimer == null || PlayIndex < PlayIndexCollection.Count() - 1) {
                SetCardIndexTo(PlayIndex + 1);
                return;
            }

            StopFlipTimers();
            btnPlay.IsChecked = false;
            SetCardIndexTo(0);
        }
        /// <summary>
        /// Pushbutton indicating the user barely knew this card (Review mode).
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            Card currentCard = cardCollection[PlayIndexCollection[PlayIndex]];
            UpdateCardScore(currentCard, 2);
            InitializeReviewSummaryView();

            if(FlipTimer == null || PlayIndex < PlayIndexCollection.Count() - 1) {
                SetCardIndexTo(PlayIndex + 1);
                return;
            }

            StopFlipTimers();
            btnPlay.IsChecked = false;
            SetCardIndexTo(0);
        }

        /// <summary>
        /// Pushbutton indicating the user knew this card well (Review mode). The card leaves
        /// the play collection.
        /// </summary>
        private void BtnGood_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            Card currentCard = cardCollection[PlayIndexCollection[PlayIndex]];
            UpdateCardScore(currentCard, 4);
            // Good and Excellent remove the card from this session, so the card now at the same
            // position is the next one to show. That is why SetCardIndexTo below is given
            // PlayIndex and not PlayIndex + 1.
            RemovePlayIndexAt(PlayIndex);

            // The last missed card has been answered, so the panel leaves missed review and
            // rebuilds the normal review collection.
            if(CheckReviewMissed && PlayIndexCollection.Count == 0) {
                ReviewMissedCheckBox.IsChecked = false;
                RebuildPlayCollection();
                InitializeSummaryView();
                PlayIndex = 0;
                if(FlipTimer != null) {
                    StopFlipTimers();
                    btnPlay.IsChecked = false;
                }
                SetCardIndexTo(0);
                return;
            }

            InitializeReviewSummaryView();

            // Removing the last card while playing ends play. When playing by hand, SetCardIndexTo
            // wraps around to the first card.
            if(FlipTimer != null && PlayIndex > PlayIndexCollection.Count() - 1) {
                StopFlipTimers();
                btnPlay.IsChecked = false;
                SetCardIndexTo(0);
                return;
            }

            SetCardIndexTo(PlayIndex);
        }

        /// <summary>
        /// Pushbutton indicating the user knew this card perfectly (Review mode). The card leaves
        /// the play collection.
        /// </summary>
        private void BtnExcellent_Click(object sender, RoutedEventArgs e) {
            if(Settings.Instance.PlayMode)
                return;

            if(PlayIndex == -1)
                return;

            Card currentCard = cardCollection[PlayIndexCollection[PlayIndex]];
            UpdateCardScore(currentCard, 5);
            RemovePlayIndexAt(PlayIndex);

            if(CheckReviewMissed && PlayIndexCollection.Count == 0) {
                ReviewMissedCheckBox.IsChecked = false;
                RebuildPlayCollection();
                InitializeSummaryView();
                PlayIndex = 0;
                if(FlipTimer != null) {
                    StopFlipTimers();
                    btnPlay.IsChecked = false;
                }
                SetCardIndexTo(0);
                return;
            }

            InitializeReviewSummaryView();

            if(FlipTimer != null && PlayIndex > PlayIndexCollection.Count() - 1) {
                StopFlipTimers();
                btnPlay.IsChecked = false;
                SetCardIndexTo(0);
                return;
            }

            SetCardIndexTo(PlayIndex);
        }
        /// <summary>
        /// Adjusts the EF, the interval and the iteration according to the user's answer and
        /// sets the next view date from today's date.
        /// </summary>
        /// <param name="card"></param>
        /// <param name="userSelection"></param>
        private void UpdateCardScore(Card card, int userSelection) {
            switch(userSelection) {
                case 0:
                case 1:
                case 2:
                case 3:
                    card.EF = CalculateEF(card.EF, userSelection);
                    // Any answer below 4 restarts the schedule and sets both dates to today. Equal
                    // last and next view dates are exactly what the review filters count as a
                    // missed card.
                    card.Iteration = 1;
                    card.IV = 1;
                    card.NextView = DateTime.Now.Date;
                    card.LastViewed = DateTime.Now.Date;
                    break;
                case 4:
                case 5:
                    // Good and Excellent both adjust EF as if the answer were 4, so an Excellent
                    // never raises EF more than a Good. The raw answer is still passed to
                    // CalculateIV, which makes the interval longer for Excellent.
                    card.EF = CalculateEF(card.EF, 4);

                    // The first two successful viewings use fixed intervals; from the third on,
                    // the interval comes from the ease factor. An IV of 1 left by a failed answer
                    // is kept on iteration 1 and raised to 2 on iteration 2.
                    switch(card.Iteration) {
                        case 1:
                            if(card.IV != 1)
                                card.IV = 2;
                            break;
                        case 2:
                            if(card.IV == 1)
                                card.IV = 2;
                            else
                                card.IV = 4;
                            break;
                        default:
                            card.IV = CalculateIV(card.EF, userSelection);
                            break;
                    }

                    card.Iteration++;
                    // The next view date counts whole days from today's date, so the card becomes
                    // due at midnight, whatever the time of the answer.
                    card.NextView = DateTime.Now.Date.AddDays(card.IV);
                    card.LastViewed = DateTime.Now.Date;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Caculates the new EF using the formula EF = EF + (0.1 - (5 - userSelection) * (0.08 + (5 - userSelection)*0.02)), but not below 1.3
        /// </summary>
        /// <param name="ef">The current value of the ease factor</param>
        /// <param name="userSelection">THe code for spaced interval results.</param>
        /// <returns></returns>
        private double CalculateEF(double ef, int userSelection) {
            // With q = 5 - userSelection, EF changes by 0.1 - q*(0.08 + q*0.02). Example: EF 2.5
            // with answer 4 gives q = 1, a change of 0.1 - 0.10 = 0, so EF stays 2.5. Answer 0
            // gives q = 5, a change of 0.1 - 5*0.18 = -0.8.
            var newEF = ef + (0.1 - (5 - userSelection) * (0.08 + (5 - userSelection)*0.02));

            // The floor of 1.3 keeps a run of failed answers from driving the ease factor, and
            // with it the intervals, toward zero or below.
            return newEF < 1.3 ? 1.3 : newEF;
        }
        
        /// <summary>
        /// Calculates the next interval value from the user's answer multiplied by the ease factor.
        /// If the result has a fraction, it is truncated and an increment is added to it.
        /// </summary>
        /// <param name="ef">The ease factor</param>
        /// <param name="userSelection">User response to new information</param>
        /// <returns></returns>
        private int CalculateIV(double ef, int userSelection) {
            // Rounds any fraction up. Example: answer 5 with EF 2.6 gives 13.0, which stays 13;
            // answer 4 with EF 2.5 gives 10.0; EF 2.36 with answer 5 gives 11.8, which becomes 12.
            var interval = userSelection * ef;

            if(interval % 1 != 0)
                return (int)interval + 1;

            return (int)interval;
        }

        /// <summary>
        /// True if only the missed cards are to be reviewed.
        /// </summary>
        private bool CheckReviewMissed {
            get { return ReviewMissedCheckBox.IsChecked.GetValueOrDefault(); }
        }
        /// <summary>
        /// Rebuilds the play collection and the counters and shows the first card.
        /// </summary>

        private void ReviewMissedCheckBox_Click(object sender, RoutedEventArgs e) {
            RebuildPlayCollection();
            InitializeSummaryView();
            SetCardIndexTo(0);
            FlipButton.Focus();
        }
        /// <summary>
        /// Tells us if we are to review the card from the front side first or the back side.
        /// </summary> 
        private bool CheckFirstSide {
            get { return !BacksFirstCheckBox.IsChecked.GetValueOrDefault(); }
        }


        /// <summary>
        /// True while the side shown first is showing.
        /// </summary>
        private bool IsFirstSideShowing {
            get { return firstSideShowing; }
            set { firstSideShowing = value; }
        }

        /// <summary>
        /// True if the front face of the current card is to be shown.
        /// </summary>
        private bool ShowFrontFace {
            get {
                if(IsFirstSideShowing)
                    return CheckFirstSide;

                return !CheckFirstSide;
            }
        }

        private void BacksFirstCheckBox_Click(object sender, RoutedEventArgs e) {
            // Switching which side comes first swaps the meaning of IsFirstSideShowing. Toggling
            // it and then flipping keeps the same physical face on screen.
            IsFirstSideShowing = !IsFirstSideShowing;
            FlipButton_Click(null, null);
        }
        private void GotoCardButton_Click(object sender, RoutedEventArgs e) {
            gotoCardDialog.Closed += new EventHandler(gotoCardDialog_Closed);
            gotoCardDialog.Show();
        }

        void gotoCardDialog_Closed(object sender, EventArgs e) {
            // The handler is removed on every close, so reopening the dialog does not add a second
            // handler.
            gotoCardDialog.Closed -= new EventHandler(gotoCardDialog_Closed);

            if(!gotoCardDialog.DialogResult.GetValueOrDefault())
                return;

            int cardNumber;
            if(!int.TryParse(gotoCardDialog.CardNumber.Text, out cardNumber))
                return;

            // The user types a one-based card number. Numbers outside the play collection are
            // ignored rather than wrapped.
            int cardIndex = cardNumber - 1;

            if(cardIndex >= 0 && cardIndex < PlayIndexCollection.Count()) {
                SetCardIndexTo(cardIndex);
            }
        }
        #endregion
    }
}
