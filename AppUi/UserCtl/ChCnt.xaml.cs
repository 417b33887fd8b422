/*
 * Shows a label, a collection of child views and a scroll view whose horizontal position can be
 * both read and driven from outside. Scrolls the user makes are clamped and re-published through
 * OnScrolled. SetSrollTo moves the view in code and sets _isSyncing so that the Scrolled events it
 * causes are not echoed back, which lets several instances follow one another without feedback.
 */
using System;

namespace AppUi.UserCtl
{
    public partial class ChCnt : ContentView
    {
        /// <summary>
        /// True only while SetSrollTo awaits its scroll; slv_Scrolled ignores events raised in that
        /// window.
        /// </summary>
        bool _isSyncing = false;

        public ChCnt() : base()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => lbl_Text.Text;
            set => lbl_Text.Text = value;
        }

        public double TextWith => lbl_Text.WidthRequest;

        public void AddItem(ContentView view)
        {
            hsl.Children.Add(view);
        }

        /// <summary>
        /// 根据 Name 查找视图
        /// </summary>
        public IViewEx? FindView(string name)
        {
            foreach (var child in hsl.Children)
            {
                // Only children that are both ContentView and IViewEx are compared; the first with
                // a matching Name is returned, otherwise null.
                if (child is ContentView view && view is IViewEx viewEx)
                {
                    if (viewEx.Name == name)
                        return viewEx;
                }
            }
            return null;
        }

        /// <summary>
        /// 当前 ScrollView 被滚动时，视图会触发此事件
        /// 提供滚动位置
        /// </summary>
        public event EventHandler<ScrolledEventArgs>? OnScrolled;

        /// <summary>
        /// 当前 ScrollView 被滚动时,滚动X位置改变
        /// </summary>
        /// <param name="x"></param>
        public async void SetSrollTo(double x)
        {
            _isSyncing = true;
            await slv.ScrollToAsync(x, 0, false);
            _isSyncing = false;
        }

        void slv_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (_isSyncing) return;

            // 计算最大可滚动距离
            double maxScrollX = slv.ContentSize.Width - slv.Width;

            // 限制滚动范围
            if (maxScrollX <= 0)
            {
                 // When the content fits in the view there is nothing to scroll, so no event is
                 // raised.
                 return;
            }

            // Example: content 500 wide in a 300-wide view gives maxScrollX 200, so a reported
            // ScrollX of 210 is forwarded as 200 and -5 as 0.
            double x = Math.Clamp(e.ScrollX, 0, maxScrollX);

            OnScrolled?.Invoke(this, new ScrolledEventArgs(x, e.ScrollY));
        }
    }
}
