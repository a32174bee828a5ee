using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>The storage tree: SelectedItem can be set, and BeginEdit renames the selected group or set.</summary>
    public class TreeViewEx : TreeView
    {
        /// <summary>Setting an item selects its container (raising SelectedItemChanged); null clears the selection.</summary>
        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            set
            {
                TreeViewItem container = FindContainer(this, value ?? base.SelectedItem);
                if (container != null)
                    container.IsSelected = value != null;
            }
        }

        /// <summary>A prompt holds the name; IsEditing is true while it is open, and OK renames.</summary>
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

        /// <summary>The item's container below parent, expanding groups so their sets' containers exist.</summary>
        static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (item == null)
                return null;
            TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            foreach (object child in parent.Items)
            {
                if (container != null)
                    break;
                TreeViewItem childContainer = parent.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (childContainer == null || childContainer.Items.Count == 0)
                    continue;
                bool wasExpanded = childContainer.IsExpanded;
                childContainer.IsExpanded = true;
                container = FindContainer(childContainer, item);
                if (container == null)
                    childContainer.IsExpanded = wasExpanded;
            }
            return container;
        }
    }
}
