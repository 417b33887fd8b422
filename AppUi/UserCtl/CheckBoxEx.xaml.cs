/*
 * Combines a check box and a label into one control that passes on only user-driven check changes
 * through CheckedChanged. The IsChecked setter raises _refsh around its write, so the inner
 * handler drops changes made in code. Enable switches colours and enabled state together, while
 * Channel and Tag hold caller data that does not affect the view.
 */
using GarnoNo;
using System;

namespace AppUi.UserCtl
{
    public partial class CheckBoxEx : ContentView
    {
        bool _refsh = false;
        string _channel = "Out0";
        bool _isEnable = true;

        public CheckBoxEx() : base()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => lbl_Text.Text;
            set => lbl_Text.Text = value;
        }

        public bool IsChecked
        {
            get => chk.IsChecked;
            set
            {
                // Set before the write so chk_CheckedChanged, raised during the assignment when
                // the value changes, returns without notifying subscribers.
                _refsh = true;
                chk.IsChecked = value;
                _refsh = false;
            }
        }

        public Color ChkColor
        {
            get => chk.Color;
            set => chk.Color = value;
        }

        public string Channel
        {
            get => _channel;
            set => _channel = value;
        }

        public object? Tag { set; get; } = default;

        public bool Enable
        {
            get => _isEnable;
            set
            {
                _isEnable = value;
                if (_isEnable)
                {
                    chk.Color = Color.FromRgb(255, 72, 14);
                    lbl_Text.TextColor = Colors.White;
                }
                else
                {
                    // Same colour with alpha 100 out of 255, about 39% opacity, for the disabled
                    // look.
                    chk.Color = Color.FromRgba(255, 72, 14, 100);
                    lbl_Text.TextColor = Colors.Gray;
                }
                chk.IsEnabled = _isEnable;
                lbl_Text.IsEnabled = _isEnable;
            }
        }

        public event EventHandler<EventArgs>? CheckedChanged;

        void chk_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (_refsh == true) return;

            // The original CheckedChangedEventArgs is forwarded with this control as sender, so
            // handlers can cast e to read the new value.
            CheckedChanged?.Invoke(this, e);
        }
    }
}
