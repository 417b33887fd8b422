/*
 * Extends ScrollView with a bindable boolean IsScrollEnabled, which is true by default and binds
 * one way. The property wrapper reads and writes its value through the BindableProperty store.
 */
using Microsoft.Maui.Controls;

namespace GarnoNo
{
    public class ToggleScrollView : ScrollView
    {
        public static readonly BindableProperty IsScrollEnabledProperty = BindableProperty.Create(
            nameof(IsScrollEnabled),
            typeof(bool),
            typeof(ToggleScrollView),
            true,
            BindingMode.OneWay);

        public bool IsScrollEnabled
        {
            get => (bool)GetValue(IsScrollEnabledProperty);
            set => SetValue(IsScrollEnabledProperty, value);
        }
    }
}
