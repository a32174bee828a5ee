/*
 * Drives the play control from the main window in normal and spaced modes, checking what it shows,
 * how it grades cards and what a restart reads back. Each test builds sets with StartWithSets,
 * shows or selects a set, opens play with Play and closes it with End before Restart reloads the
 * stored cards. Normal play grades Correct or Incorrect. Setting Settings.Instance.PlayMode to
 * false before opening play gives spaced review with Fail, Good and Excellent. The auto-play tests
 * poll with SpinWait for up to five seconds while the advance timer flips and moves cards.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// Clicks the given button and expects the play control in the second slot of
        /// MainContainer, where the toolbar sits when play is closed.
        /// </summary>
        static PlayControl Play(App app, ButtonBase button)
        {
            Click(button);
            return Assert.IsType<PlayControl>(app.MainPage.MainContainer.Children[1]);
        }

        /// <summary>
        /// Ends play and checks that the control has left the container, so later steps work
        /// against the main page again.
        /// </summary>
        static void End(App app, PlayControl play)
        {
            Click(play.BtnEndPlay);
            Assert.DoesNotContain(play, app.MainPage.MainContainer.Children.Cast<UIElement>());
        }

        [Fact]
        public void NormalPlayGradesCardsSwitchesToMissedAndKeepsStatuses()
        {
            // The first set holds cards a and b and the second holds c; only the shown first set
            // is played, so the count is 2.
            var app = StartWithSets(new[] { "a", "b" }, new[] { "c" });
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            var play = Play(app, app.MainContent.BtnPlay);
            Assert.Equal(Visibility.Visible, play.spNormalButtons.Visibility);
            Assert.Equal(Visibility.Collapsed, play.spSpacedButtons.Visibility);
            Assert.Equal("2", play.TxtCardCount.Text);
            Assert.Equal("Front", play.txtFrontBack.Text);

            // Releasing Ctrl flips the card from Front to Back.
            play.LayoutRoot.RaiseKeyUp(Key.Ctrl);
            Assert.Equal("Back", play.txtFrontBack.Text);

            // A grade moves on to the next card and shows its front again; the following Incorrect
            // grades the last new card.
            Click(play.BtnCorrect);
            Assert.Equal("2", play.TxtCardIndex.Text);
            Assert.Equal("Front", play.txtFrontBack.Text);
            Click(play.BtnIncorrect);

            // No new card is left: the selection moves to the missed cards.
            Assert.Equal("Missed Only", ((ComboBoxItem)play.cbPlaySelection.SelectedItem).Content);
            // Only the one missed card is left to play, and the counters read one correct, one
            // missed and no new cards.
            Assert.Equal("1", play.TxtCardCount.Text);
            Assert.Equal("Incorrect", play.txtCardStatus.Text);
            Assert.Equal("1", play.txtCorrect.Text);
            Assert.Equal("1", play.txtMissed.Text);
            Assert.Equal("0", play.txtNew.Text);
            End(app, play);

            // After a restart the first card is still Correct, and the second, graded Incorrect,
            // is stored as Missed.
            var cards = Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards;
            Assert.Equal(new[] { "Correct", "Missed" }, cards.Select(c => c.Status));
        }

        [Fact]
        public void NavigationWrapsGoToIgnoresBadNumbersAndResetMakesCardsNew()
        {
            var app = StartWithSets(new[] { "a", "b", "c" });
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            var play = Play(app, app.MainContent.BtnPlay);

            // Prev from card 1 wraps to card 3 of 3, and Next from card 3 wraps back to card 1.
            Click(play.btnPrev);
            Assert.Equal("3", play.TxtCardIndex.Text);
            Click(play.btnNext);
            Assert.Equal("1", play.TxtCardIndex.Text);

            // The first answer jumps to card 2; "abc" is not a number and 9 lies past the three
            // cards, so both leave the index at 2.
            foreach (var answer in new[] { "2", "abc", "9" })
            {
                Click(play.GotoCardButton);
                var dialog = OpenWindow<GotoCardDialog>();
                dialog.CardNumber.Text = answer;
                Click(dialog.OKButton);
                Assert.Equal("2", play.TxtCardIndex.Text);
            }

            play.BacksFirstCheckBox.PerformClick();
            Assert.Equal("Back", play.txtFrontBack.Text);

            Click(play.BtnCorrect);
            // Reset makes every card new again, including the one just graded, so all 3 count as
            // new and all 3 are played.
            Click(play.BtnResetToNew);
            Assert.Equal("3", play.txtNew.Text);
            Assert.Equal("3", play.TxtCardCount.Text);
        }

        [Fact]
        public void PlayAllAndPlaySelectedTakeTheirSets()
        {
            var app = StartWithSets(new[] { "a", "b" }, new[] { "c" });
            var browser = app.MainContent.StorageBrowser;
            // Play All takes every set: 2 cards plus 1.
            var play = Play(app, browser.BtnPlayAll);
            Assert.Equal("3", play.TxtCardCount.Text);
            End(app, play);

            SelectInTree(browser.CardGroups[0].CardSets[1]);
            play = Play(app, browser.BtnPlaySelected);
            Assert.Equal("1", play.TxtCardCount.Text);
            // Reads item 0 of the data context through its indexer, exposed as the property Item,
            // to check that the played card is c.
            Assert.Equal("c", Text(((Card)play.DataContext.GetType().GetProperty("Item").GetValue(play.DataContext, new object[] { 0 })).FrontFace));
        }

        [Fact]
        public void SpacedReviewScoresCardsAndCountsThem()
        {
            var app = StartWithSets(new[] { "a", "b", "c" });
            Settings.Instance.PlayMode = false;
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            var play = Play(app, app.MainContent.BtnPlay);
            Assert.Equal(Visibility.Visible, play.spSpacedButtons.Visibility);
            Assert.Equal(Visibility.Collapsed, play.spNormalButtons.Visibility);
            Assert.Equal("3", play.txtNew.Text);
            var today = DateTime.Now.Date;

            // Fail on the first new card gives EF 1.7 and interval 1 but keeps it due today. It
            // counts as missed and enables review missed.
            Click(play.BtnFail);
            var failed = set.Cards[0];
            Assert.Equal(1.7, failed.EF, 3);
            Assert.Equal(1, failed.IV);
            Assert.Equal(today, failed.NextView);
            Assert.Equal("1", play.txtMissed.Text);
            Assert.True(play.ReviewMissedCheckBox.IsEnabled);

            // Good on the second card keeps EF 2.5 and sets interval 2 and Iteration 2, so the
            // card is due two days from today.
            Click(play.BtnGood);
            var good = set.Cards[1];
            Assert.Equal(2.5, good.EF, 3);
            Assert.Equal(2, good.IV);
            Assert.Equal(2, good.Iteration);
            Assert.Equal(today.AddDays(2), good.NextView);
            Assert.Equal("1", play.txtCorrect.Text);

            // Excellent on the third card uses up the new cards and adds a second correct.
            Click(play.BtnExcellent);
            Assert.Equal("0", play.txtNew.Text);
            Assert.Equal("2", play.txtCorrect.Text);

            // Review missed plays only the failed card; answering it Good ends missed review.
            play.ReviewMissedCheckBox.PerformClick();
            Assert.Equal("1", play.TxtCardCount.Text);
            Click(play.BtnGood);
            Assert.False(play.ReviewMissedCheckBox.IsChecked);
            End(app, play);

            // The stored intervals are 1, 2, 2: the missed card answered Good in missed review
            // keeps interval 1, and the Excellent card stores the same 2 as the Good one.
            var saved = Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards;
            Assert.Equal(new[] { 1, 2, 2 }, saved.Select(c => c.IV));
            Assert.All(saved, c => Assert.Equal(today, c.LastViewed));
            Assert.All(saved, c => Assert.StartsWith("Next review", c.SpacedStatus));

            // Spaced mode is chosen again for the restarted app before play reopens.
            Settings.Instance.PlayMode = false;
            ShowSet(App.Instance.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            play = Play(App.Instance, App.Instance.MainContent.BtnPlay);
            // Reset in spaced mode makes all 3 cards new and clears their last-viewed dates.
            Click(play.BtnResetToNew);
            Assert.Equal("3", play.txtNew.Text);
            Assert.All(App.Instance.MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards, c => Assert.Null(c.LastViewed));
        }

        [Fact]
        public void AutoPlayFlipsAdvancesAndAsksForTheGrade()
        {
            var app = StartWithSets(new[] { "a", "b" });
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            var play = Play(app, app.MainContent.BtnPlay);
            // Typing a delay in the play control updates Settings.Instance.AdvanceDelay at once.
            play.TxtAdvanceDelay.Text = "1";
            Assert.Equal(1, Settings.Instance.AdvanceDelay);
            Settings.Instance.AutoPrompt = true;

            // Starting auto play shows the progress clock. With AutoPrompt on, the timer flips the
            // card to its back and then opens an Answer window.
            Click(play.btnPlay);
            Assert.Equal(Visibility.Visible, play.ProgressBarClock.Visibility);
            Assert.True(SpinWait.SpinUntil(() => play.txtFrontBack.Text == "Back", 5000));
            Assert.True(SpinWait.SpinUntil(() => OpenWindow<Answer>() != null, 5000));
            Click(OpenWindow<Answer>().CorrectButton);
            Assert.Equal("Correct", app.MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards[0].Status);
            // A second click on the play button stops auto play and hides the clock.
            Click(play.btnPlay);
            Assert.Equal(Visibility.Collapsed, play.ProgressBarClock.Visibility);
            End(app, play);
        }

        /// <summary>
        /// Starts auto play on five cards with a one-second delay and clicks Correct graded times
        /// while it runs, handing back the control and the played set.
        /// </summary>
        static PlayControl AutoPlayFiveCardsGrading(out CardSet set, int graded)
        {
            var app = StartWithSets(new[] { "a", "b", "c", "d", "e" });
            set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            var play = Play(app, app.MainContent.BtnPlay);
            play.TxtAdvanceDelay.Text = "1";
            Click(play.btnPlay);
            for (int i = 0; i < graded; i++)
                Click(play.BtnCorrect);
            return play;
        }

        [Fact]
        public void PauseAfterGradingInAutoPlayGradesTheCardOnScreen()
        {
            var play = AutoPlayFiveCardsGrading(out var set, 2);
            Click(play.btnPlay);
            // After the pause, reads the text on the face now shown, so the grade can be matched
            // to whichever card the timer had reached.
            var shown = ((Canvas)play.CardFaceCanvasContainer.Content).Children.OfType<RichTextBox>().First().Selection.Text;
            Click(play.BtnCorrect);
            Assert.Equal("Correct", set.Cards.Single(c => Text(c.FrontFace) == shown).Status);
            End(App.Instance, play);
        }

        [Fact]
        public void TypingADelayDuringAutoPlayKeepsPlaying()
        {
            var play = AutoPlayFiveCardsGrading(out _, 3);
            // The new delay is typed while Dispatcher.Gate is held, with auto play still running
            // after three grades.
            lock (System.Windows.Threading.Dispatcher.Gate)
                play.TxtAdvanceDelay.Text = "2";
            // The card still flips and the clock stays visible, so a new delay does not stop auto
            // play.
            Assert.True(SpinWait.SpinUntil(() => play.txtFrontBack.Text == "Back", 5000));
            Assert.Equal(Visibility.Visible, play.ProgressBarClock.Visibility);
            End(App.Instance, play);
        }

        [Fact]
        public void CardFailedOnAnEarlierDayIsReviewedOnce()
        {
            var app = StartWithSets(new[] { "a", "b", "c", "d", "e" });
            Settings.Instance.PlayMode = false;
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            var play = Play(app, app.MainContent.BtnPlay);
            Click(play.BtnFail);
            var failed = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards[0];
            // Dates the failed card's last view and next review two days back, so on restart it
            // reads as failed on an earlier day.
            failed.LastViewed = failed.NextView = DateTime.Now.Date.AddDays(-2);
            End(app, play);

            app = Restart();
            Settings.Instance.PlayMode = false;
            ShowSet(app.MainContent.StorageBrowser.CardGroups[0].CardSets[0]);
            play = Play(app, app.MainContent.BtnPlay);
            Assert.Equal("5", play.TxtCardCount.Text);
            // The new, missed, review and correct counters add up to the 5 cards, so the backdated
            // card is counted once.
            Assert.Equal(5, new[] { play.txtNew, play.txtMissed, play.txtReview, play.txtCorrect }.Sum(t => int.Parse(t.Text)));
        }
    }
}
