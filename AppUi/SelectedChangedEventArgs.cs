/*
 * Carries the selected item, its index and a view for a selection-change event.
 */
namespace AppUi;

public class SelectedChangedEventArgs : EventArgs {
    public SelectedChangedEventArgs(object selectedItem, int selectedItemIndex, IView v) {
        SelectedItem = selectedItem;
        SelectedItemIndex = selectedItemIndex;
        TriView = v;
    }
    /// <summary>
    /// Private setters mean these values are set only in the constructor.
    /// </summary>
    public object SelectedItem { get; private set; }
    public int SelectedItemIndex { get; private set; }
    public IView TriView { get; private set; }
}
