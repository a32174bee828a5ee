using System;
using System.Collections;
using System.Windows.Input;

namespace GradFlash
{
    /// <summary>
    /// Deletes cards through MainContent.DeleteCards, which asks first. The parameter is the list
    /// of cards; without one the selected cards are taken.
    /// </summary>
    public class DeleteCardCommand : ICommand
    {
        IList _selectedCards;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The cards selected in the thumbnail list (MainContent.UpdateCardSelection keeps it).
        /// </summary>
        public IList SelectedCards
        {
            get { return _selectedCards; }
            set
            {
                _selectedCards = value;
                if (CanExecuteChanged != null)
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            IList cards = (parameter as IList) ?? _selectedCards;
            return cards != null && cards.Count > 0;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            App.Instance.MainContent.DeleteCards((parameter as IList) ?? _selectedCards);
        }
    }
}
