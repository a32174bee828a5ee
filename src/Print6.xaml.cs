/*
 * A print page with six front and back slots, filled from a list of cards by FillCards.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace GradFlash
{
    public partial class Print6 : Page
    {
        public Print6()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows up to six cards, each front with its back; slots without a card stay empty.
        /// </summary>
        public void FillCards(IList<Card> cards)
        {
            ContentControl[] fronts = { card1front, card2front, card3front, card4front, card5front, card6front };
            ContentControl[] backs = { card1back, card2back, card3back, card4back, card5back, card6back };
            for (int i = 0; i < fronts.Length; i++)
            {
                // Slots at or past cards.Count get null content, so two cards fill slots one and
                // two and leave three to six blank; any card after the sixth is not shown.
                fronts[i].Content = i < cards.Count ? cards[i].FrontFace.GetCanvas() : null;
                backs[i].Content = i < cards.Count ? cards[i].BackFace.GetCanvas() : null;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
           
        }
    }
}
