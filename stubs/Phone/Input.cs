// Phone-platform stand-in: the user's touches and typing, each run on the UI thread as the platform's
// input events are.
using CommunityToolkit.Maui.Views;
using System.Reflection;

namespace Phone;

public static partial class PhoneHost
{
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>Taps element: a button is pressed, released and clicked, a check box toggles, tap gestures
    /// fire; an element that takes no tap passes it to its parent. Input to a disabled or hidden
    /// element does nothing, as on the phone.</summary>
    public static void Tap(Element element) => Run(() =>
    {
        if (!Usable(element)) return;
        foreach (var e in Ancestors(element))
        {
            var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new();
            if (e is IButton button)
            {
                button.Pressed();
                button.Released();
                button.Clicked();
            }
            else if (e is CheckBox box)
                box.IsChecked = !box.IsChecked;
            else if (taps.Count == 0)
                continue;
            foreach (var tap in taps)
                SendTapped.Invoke(tap, new object[] { e, null });
            return;
        }
    });

    public static void Tap(string name) => Tap(Find<Element>(name));

    /// <summary>Puts a finger down on a button (Pressed) / lifts it without a click (Released).</summary>
    public static void Press(Element button) => Run(() => { if (Usable(button)) ((IButton)button).Pressed(); });
    public static void Release(Element button) => Run(() => { if (Usable(button)) ((IButton)button).Released(); });

    /// <summary>Drags a finger over a GraphicsView along points (in the view's own coordinates).</summary>
    public static void Drag(IGraphicsView view, params PointF[] points) => Run(() =>
    {
        if (!Usable((Element)view)) return;
        view.StartInteraction(new[] { points[0] });
        foreach (var point in points.Skip(1))
            view.DragInteraction(new[] { point });
        view.EndInteraction(new[] { points[^1] }, true);
    });

    /// <summary>Types text into an Entry/Editor one key at a time ('\b' deletes the last character).</summary>
    public static void Type(InputView input, string text) => Run(() =>
    {
        if (!Usable(input) || input.IsReadOnly) return;
        foreach (var key in text)
            input.Text = key == '\b' ? input.Text[..^1] : input.Text + key;
    });

    /// <summary>Picks row index of a ListView (ItemTapped, ItemSelected) or item index of a CollectionView.</summary>
    public static void Pick(VisualElement list, int index) => Run(() =>
    {
        if (!Usable(list)) return;
        if (list is ListView listView)
            listView.NotifyRowTapped(index, null);
        else
            ((SelectableItemsView)list).SelectedItem = ((SelectableItemsView)list).ItemsSource.Cast<object>().ElementAt(index);
    });

    // A finger reaches only an enabled element that is shown, with all its parents.
    static bool Usable(Element element) =>
        element is not VisualElement { IsEnabled: false } && !Ancestors(element).Any(e => e is VisualElement { IsVisible: false });

    static IEnumerable<Element> Ancestors(Element element)
    {
        for (var e = element; e != null; e = e.Parent)
            yield return e;
    }

    /// <summary>Taps outside the top popup: it closes with a null result if it may be dismissed so.</summary>
    public static void TapOutside() => Run(() =>
    {
        if (Popup.OpenPopups.LastOrDefault() is { CanBeDismissedByTappingOutsideOfPopup: true } popup)
            popup.CloseAsync();
    });
}
