/*
 * A ScrollView with a bindable IsScrollEnabled flag, true by default and two-way.
 * OnPropertyChanged catches changes to the flag and switches both scroll bars between Never and
 * Always visibility. A child added while the flag is false hides them again. The flag acts only
 * through scroll bar visibility.
 */
using Microsoft.Maui.Controls;

namespace AppUi.UserCtl;

public class LockableScrollView : ScrollView
{
    public static readonly BindableProperty IsScrollEnabledProperty =
        BindableProperty.Create(nameof(IsScrollEnabled), typeof(bool), typeof(LockableScrollView), true, BindingMode.TwoWay);

    public bool IsScrollEnabled
    {
        get => (bool)GetValue(IsScrollEnabledProperty);
        set => SetValue(IsScrollEnabledProperty, value);
    }

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        if (!IsScrollEnabled)
        {
            DisableScroll();
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Every property change arrives here, so only changes to this flag's name are handled.
        if (propertyName == IsScrollEnabledProperty.PropertyName)
        {
            if (IsScrollEnabled)
            {
                EnableScroll();
            }
            else
            {
                DisableScroll();
            }
        }
    }

    private void DisableScroll()
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
        VerticalScrollBarVisibility = ScrollBarVisibility.Never;
    }

    private void EnableScroll()
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Always;
        VerticalScrollBarVisibility = ScrollBarVisibility.Always;
    }
}
