/*
 * Wraps an inner bar control named bar, passing its display and range properties straight through
 * and re-raising its ValueChanged with this wrapper as sender. On each size allocation it
 * stretches the border to the full size and rounds it into a pill whose corner radius is half the
 * height.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;

namespace AppUi.UserCtl
{
    public partial class NoTrackBar : ContentView
    {
        public NoTrackBar()
        {
            InitializeComponent();

            // Subscribed once in the constructor, so every change reported by the inner bar
            // reaches subscribers of the wrapper's ValueChanged.
            bar.ValueChanged += bar_ValueChanged;
        }

        private void bar_ValueChanged(object sender, EventArgs e)
        {
            // A new EventArgs is sent, so the inner bar's own arguments are not passed on.
            ValueChanged?.Invoke(this, new EventArgs());
        }

        public string ParText
        {
            get { return bar.ParText; }
            set { bar.ParText = value; }
        }

        public bool ShowValText
        {
            get { return bar.ShowValText; }
            set { bar.ShowValText = value; }
        }

        public bool ShowPecText
        {
            get { return bar.ShowPecText; }
            set { bar.ShowPecText = value; }
        }
        public bool ShowParText
        {
            get { return bar.ShowParText; }
            set { bar.ShowParText = value; }
        }
        public string Unit
        {
            get { return bar.Unit; }
            set { bar.Unit = value; }
        }
        public float Value
        {
            get { return bar.Value; }
            set { bar.Value = value; }
        }

        public float Min
        {
            get { return bar.Min; }
            set { bar.Min = value; }
        }
        public float Max
        {
            get { return bar.Max; }
            set { bar.Max = value; }
        }

        public float FnSize
        {
            get { return bar.FnSize; }
            set { bar.FnSize = value; }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (bd == null) return;

            bd.HeightRequest = height;
            bd.WidthRequest = width;

            // A radius of half the height makes the short ends fully round; a 200×40 control gets
            // a radius of 20.
            float cornerRadius = (float)height / 2;
            bd.StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(cornerRadius, cornerRadius, cornerRadius, cornerRadius) // 定义四个角的半径
            };
        }

        public event EventHandler<EventArgs> ValueChanged;
    }
}
