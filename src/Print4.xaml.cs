using System.Collections.Generic;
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
        public Print4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows up to four cards, front beside back, one card to a row; slots without a card
        /// stay empty.
        /// </summary>
        public void FillCards(IList<Card> cards)
        {
            ContentControl[] fronts = { card1front, card2front, card3front, card4front };
            ContentControl[] backs = { card1back, card2back, card3back, card4back };
            for (int i = 0; i < fronts.Length; i++)
            {
                fronts[i].Content = i < cards.Count ? cards[i].FrontFace.GetCanvas() : null;
                backs[i].Content = i < cards.Count ? cards[i].BackFace.GetCanvas() : null;
            }
        }

        /// <summary>
        /// Navigating to this page does nothing; FillCards fills the eight card slots.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
	}
}
