// Stand-in for CommunityToolkit.Maui v1 Popup (not served here): the popup the app's Pop* views
// derive from, shown over a page; the phone-platform stand-in reaches into Popup.OpenPopups.
using CommunityToolkit.Maui.Core;
using System.Collections.ObjectModel;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
    }
}

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
            propertyChanged: (b, o, n) =>
            {
                if (o is View old) ((Popup)b).RemoveLogicalChild(old);
                if (n is View view) ((Popup)b).AddLogicalChild(view);
            });
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), Size.Zero);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

        /// <summary>The popups shown and not yet closed, the last one on top.</summary>
        public static ObservableCollection<Popup> OpenPopups { get; } = new();

        TaskCompletionSource<object> _closed;

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Size Size { get => (Size)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }

        public event EventHandler<PopupOpenedEventArgs> Opened;

        /// <summary>
        /// In this stub it only records the popup as open, sets its Parent and raises Opened;
        /// nothing is drawn, unlike the toolkit, which shows a platform popup.
        /// </summary>
        internal Task<object> Open(Page page)
        {
            _closed = new TaskCompletionSource<object>();
            Parent = page;
            OpenPopups.Add(this);
            Opened?.Invoke(this, new PopupOpenedEventArgs());
            return _closed.Task;
        }

        /// <summary>Closes the popup; the task its ShowPopupAsync returned completes with result.</summary>
        public Task CloseAsync(object result = null, CancellationToken token = default)
        {
            if (OpenPopups.Remove(this))
            {
                Parent = null;
                _closed.TrySetResult(result);
            }
            return Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        /// <summary>Shows popup over page; completes with the result given to CloseAsync.</summary>
        public static Task<object> ShowPopupAsync(this Page page, Popup popup) => popup.Open(page);
    }
}

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged in this stub; the toolkit's real method registers its
        /// handlers and services.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
