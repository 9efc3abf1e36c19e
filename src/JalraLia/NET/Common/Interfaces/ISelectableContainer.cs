using System.Collections.Generic;

namespace JalraLia.NET.Common.Interfaces
{
    /// <summary>
    /// A view model holding a selection of items, which views change by passing the items
    /// untyped, as DragSelection does.
    /// </summary>
    public interface ISelectableContainer
    {
        IEnumerable<object> ISelectedItems { get; }

        void SelectItem(object item, bool isSingleSelection = false);

        void DeSelectItem(object item);

        void DeSelectAll();
    }
}
