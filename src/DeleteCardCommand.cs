/*
 * The command is enabled only while the chosen list holds at least one card. Assigning
 * SelectedCards raises CanExecuteChanged so that bound controls check again.
 */
using System;
using System.Collections;
using System.Windows.Input;

namespace GradFlash
{
    /// <summary>Deletes the given cards (else the selected ones) through MainContent.DeleteCards, which asks first.</summary>
    public class DeleteCardCommand : ICommand
    {
        IList _selectedCards;

        public event EventHandler CanExecuteChanged;

        public IList SelectedCards
        {
            get { return _selectedCards; }
            set
            {
                // This is raised on every assignment, even a null one. A null list disables the
                // command unless a list is passed as the parameter.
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
            // The check is repeated here, so an empty or missing list deletes nothing.
            if (CanExecute(parameter))
                App.Instance.MainContent.DeleteCards((parameter as IList) ?? _selectedCards);
        }
    }
}
