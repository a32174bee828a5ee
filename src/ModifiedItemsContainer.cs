using System.Collections.Generic;

namespace GradFlash
{
    /// <summary>
    /// The items with unsaved changes; each item adds itself when it becomes dirty and leaves when
    /// it is clean again. App.Save saves them.
    /// </summary>
    public static class ModifiedItemsContainer
    {
        static readonly List<ISerialization> _items = new List<ISerialization>();

        public static List<ISerialization> Items
        {
            get { return _items; }
        }
    }
}
