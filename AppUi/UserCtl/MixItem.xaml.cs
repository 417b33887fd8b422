/*
 * Shows a tappable tile whose button displays a numeric level or "OFF", and raises a single
 * OnClicked event, with the control as sender, for both a tap gesture and a click on the button.
 * Text reads and writes the label directly, while Square, Input and Output are just stored values.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace AppUi.UserCtl
{
    public partial class MixItem : ContentView
    {
        float _value;
        bool _square = true;
        string _input = "In0";
        string _output = "Out0";
        public MixItem()
        {
            InitializeComponent();
        }
        public string Text
        {
            get { return lbl_Text.Text; }
            set { lbl_Text.Text = value; }
        }
        public bool Square
        {
            get { return _square; }
            set { _square = value; }
        }
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // An exact zero switches the button to the "OFF" caption with a dimmer colour
                // scheme; any other value, negatives included, shows the number.
                if (_value == 0)
                {
                    btn.Text = "OFF";
                    btn.TextColor = Color.FromRgb(136, 135, 136);
                    btn.Background = Color.FromRgb(55, 55, 55);
                }
                else
                {
                    // The "0" format rounds to a whole number, so a value of 3.6 appears as "4".
                    btn.Text = _value.ToString("0");
                    btn.TextColor = Colors.White;
                    btn.Background = Color.FromRgb(18, 18, 18);
                }
            }
        }
        public string Input
        {
            get { return _input; }
            set { _input = value; }
        }
        public string Output
        {
            get { return _output; }
            set { _output = value; }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (bd == null) return;
            // Square is read only here, so a change takes effect at the next size allocation; a
            // 120×80 allocation makes bd 80×80.
            if (_square)
            {
                double side = Math.Min(width, height);
                bd.WidthRequest = side;
                bd.HeightRequest = side;
            }
        }
        public event EventHandler<EventArgs> OnClicked;

        void OnTapped(object sender, TappedEventArgs e)
        {
            OnClicked?.Invoke(this, e);
        }

        async void btn_Clicked(object sender, EventArgs e)
        {
            OnClicked?.Invoke(this, e);
        }
    }
}
