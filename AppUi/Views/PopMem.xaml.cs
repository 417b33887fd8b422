using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Views;

namespace AppUi.Views;

/// <summary>
/// List popup: one row per item (Text); picking a row raises SelectedItemChanged and closes it.
/// </summary>
public partial class PopMem : Popup
{
    public PopMem()
    {
        InitializeComponent();
    }

    public event EventHandler<SelectedChangedEventArgs> SelectedItemChanged;

    public ObservableCollection<object> ItemList
    {
        get => lv.ItemsSource as ObservableCollection<object>;
        set => lv.ItemsSource = value;
    }

    /// <summary>
    /// The view that opened the popup, handed back in the event's args.
    /// </summary>
    public IView TriView { get; set; }

    private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null) return;
        SelectedItemChanged?.Invoke(this, new SelectedChangedEventArgs(e.SelectedItem, e.SelectedItemIndex, TriView));
        await CloseAsync();
    }
}
