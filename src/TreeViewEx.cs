using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// The storage tree: its selected item can be set from code, and the selected card group or
    /// set can be renamed.
    /// </summary>
    public class TreeViewEx : TreeView
    {
        /// <summary>
        /// Setting an item selects its container, which raises SelectedItemChanged; null clears
        /// the selection.
        /// </summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                if (value == null)
                {
                    TreeViewItem selected = FindContainer(this, base.SelectedItem);
                    if (selected != null)
                        selected.IsSelected = false;
                    return;
                }

                TreeViewItem container = FindContainer(this, value);
                if (container != null)
                    container.IsSelected = true;
            }
        }

        /// <summary>
        /// Renames the selected item: a prompt holds its name, IsEditing is true while the prompt
        /// is open, and OK gives the item the entered name.
        /// </summary>
        public void BeginEdit()
        {
            EditingBase item = base.SelectedItem as EditingBase;
            if (item == null)
                return;

            PromptWindow prompt = new PromptWindow() { Title = "Rename", Question = "Name:" };
            prompt.TxtBox.Text = item.Name;
            prompt.Closed += (s, e) =>
            {
                item.IsEditing = false;
                if (prompt.DialogResult == true && !string.IsNullOrWhiteSpace(prompt.Answer))
                    item.Name = prompt.Answer;
                Focus();
            };

            item.IsEditing = true;
            prompt.Show();
        }

        /// <summary>
        /// Finds the container of an item among the containers below an items control, expanding
        /// each group on the way so that the containers of its sets exist.
        /// </summary>
        static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (item == null)
                return null;

            TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
                return container;

            foreach (object child in parent.Items)
            {
                TreeViewItem childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (childContainer == null || childContainer.Items.Count == 0)
                    continue;

                bool wasExpanded = childContainer.IsExpanded;
                childContainer.IsExpanded = true;
                container = FindContainer(childContainer, item);
                if (container != null)
                    return container;
                childContainer.IsExpanded = wasExpanded;
            }

            return null;
        }
    }
}
