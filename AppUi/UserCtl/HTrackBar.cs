/*
 * Draws a horizontal slider from three views stacked in one Grid cell: a full-width track, a
 * left-aligned progress bar whose width is Value's share of the range, and an image thumb moved by
 * TranslationX so its centre sits on the end of the progress bar. Dragging the thumb or tapping
 * the grid turns a horizontal position into a new Value and raises ValueChanged. Setting Value or
 * any appearance property from outside only redraws the views. Every redraw needs the grid to have
 * a width, so size changes and attaching to a parent run the layout again.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace AppUi.UserCtl;

public class HTrackBar : ContentView
{
    /// <summary>
    /// Each assignment, whether from a gesture or a binding, repositions the progress bar and thumb
    /// through OnValueChanged. Values outside Minimum..Maximum are kept as they are but drawn
    /// clamped to the ends.
    /// </summary>
    public static readonly BindableProperty ValueProperty =
        BindableProperty.Create(nameof(Value), typeof(double), typeof(HTrackBar), 0.0, BindingMode.TwoWay,
            propertyChanged: OnValueChanged);

    /// <summary>
    /// Changing the range redraws everything through UpdateVisuals. When Maximum is not above
    /// Minimum, the bar and thumb stay where they were.
    /// </summary>
    public static readonly BindableProperty MinimumProperty =
        BindableProperty.Create(nameof(Minimum), typeof(double), typeof(HTrackBar), 0.0, BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty MaximumProperty =
        BindableProperty.Create(nameof(Maximum), typeof(double), typeof(HTrackBar), 1.0, BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty TrackColorProperty =
        BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(HTrackBar), Colors.LightGray,
            BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty ProgressColorProperty =
        BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(HTrackBar), Colors.Blue,
            BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// Also sets the corner radius to half the height, so a height of 4 gives rounded ends of
    /// radius 2.
    /// </summary>
    public static readonly BindableProperty TrackHeightProperty =
        BindableProperty.Create(nameof(TrackHeight), typeof(double), typeof(HTrackBar), 4.0, BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    public static readonly BindableProperty ThumbImageProperty =
        BindableProperty.Create(nameof(ThumbImage), typeof(ImageSource), typeof(HTrackBar), null, BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// Sets the thumb's width, height and corner radius; the default of 24 gives a radius of 12,
    /// which makes the thumb round.
    /// </summary>
    public static readonly BindableProperty ThumbSizeProperty =
        BindableProperty.Create(nameof(ThumbSize), typeof(double), typeof(HTrackBar), 24.0, BindingMode.TwoWay,
            propertyChanged: OnPropertyChanged);

    /// <summary>
    /// These views are built once in the constructor and only restyled afterwards. The grid's width
    /// is the reference for every position calculation.
    /// </summary>
    private BoxView _track;
    private BoxView _progress;
    private ImageButton _thumb;
    private Grid _container;
    /// <summary>
    /// Starts at 0 so that the first real width always triggers a layout.
    /// </summary>
    private double _lastWidth = 0;
    /// <summary>
    /// Thumb offset when the drag started; TotalX counts from there.
    /// </summary>
    private double _panStartX;

    public HTrackBar()
    {
        InitializeComponents();
        SizeChanged += OnSizeChanged;
    }

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public Color TrackColor
    {
        get => (Color)GetValue(TrackColorProperty);
        set => SetValue(TrackColorProperty, value);
    }

    public Color ProgressColor
    {
        get => (Color)GetValue(ProgressColorProperty);
        set => SetValue(ProgressColorProperty, value);
    }

    public double TrackHeight
    {
        get => (double)GetValue(TrackHeightProperty);
        set => SetValue(TrackHeightProperty, value);
    }

    public ImageSource ThumbImage
    {
        get => (ImageSource)GetValue(ThumbImageProperty);
        set => SetValue(ThumbImageProperty, value);
    }

    public double ThumbSize
    {
        get => (double)GetValue(ThumbSizeProperty);
        set => SetValue(ThumbSizeProperty, value);
    }

    /// <summary>
    /// Raised only by the drag and tap handlers, carrying the values before and after. Setting
    /// Value in code or through a binding does not raise it.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs> ValueChanged;

    /// <summary>
    /// Runs in the constructor, so it reads the properties' default values; values set later reach
    /// the views through the changed callbacks.
    /// </summary>
    private void InitializeComponents()
    {
        // 초기화
        _container = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
            ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } },
            Padding = new Thickness(0, 10), // 위아래에 패딩만 넣고 전체 높이는 자동 조정
            BackgroundColor = Colors.Transparent // 부모 배경과 조화
        };

        _track = new BoxView
        {
            HeightRequest = TrackHeight,
            Color = TrackColor,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Center,
            CornerRadius = (float)TrackHeight / 2
        };

        // Starts with zero width and grows from the left edge as UpdateProgressPosition sets
        // WidthRequest.
        _progress = new BoxView
        {
            HeightRequest = TrackHeight,
            Color = ProgressColor,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 0,
            CornerRadius = (float)TrackHeight / 2
        };

        // Aligned to Start so that TranslationX is measured from the grid's left edge.
        _thumb = new ImageButton
        {
            Source = ThumbImage,
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = ThumbSize,
            HeightRequest = ThumbSize,
            CornerRadius = (int)(ThumbSize / 2)
        };

        // Only the thumb can be dragged, while a tap anywhere on the grid jumps straight to that
        // spot.
        var panGesture = new PanGestureRecognizer();
        panGesture.PanUpdated += OnPanUpdated;
        _thumb.GestureRecognizers.Add(panGesture);

        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += OnTrackTapped;
        _container.GestureRecognizers.Add(tapGesture);

        // The children share the single cell and are drawn in this order, so the thumb lies over
        // the progress bar, which lies over the track.
        _container.Children.Add(_track);
        _container.Children.Add(_progress);
        _container.Children.Add(_thumb);

        Content = _container;
    }

    private void OnSizeChanged(object sender, EventArgs e)
    {
        // 너비가 의미 있게 변경된 경우에만 레이아웃 업데이트
        if (Math.Abs(_lastWidth - Width) > 0.1)
        {
            _lastWidth = Width;
            UpdateLayout();
        }
    }

    /// <summary>
    /// A drag's start keeps the thumb's offset, and each Running update moves it by the distance
    /// dragged since then; nothing happens when a drag completes or is cancelled.
    /// </summary>
    private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
    {
        if (e.StatusType == GestureStatus.Started)
            _panStartX = _thumb.TranslationX;
        // The offset is clamped to the thumb's travel, which is the grid width minus the thumb
        // width, and then divided by it. With a 200-wide grid, a 24-wide thumb, a start offset of
        // 50 and a TotalX of 38, 88 of 176 gives a ratio of 0.5, so a range of 0..100 yields a
        // Value of 50.
        if (e.StatusType == GestureStatus.Running)
        {
            // Without a measured width there is no position to map, so the update is ignored.
            if (_container.Width <= 0)
                return;

            // 썸이 이동할 수 있는 최대 거리
            double adjustedWidth = _container.Width - _thumb.Width;

            // 비율 계산
            double ratio = Math.Max(0, Math.Min(adjustedWidth, _panStartX + e.TotalX)) / adjustedWidth;

            // 값 업데이트
            double newValue = Minimum + (Maximum - Minimum) * ratio;
            double oldValue = Value;
            // Setting Value already runs UpdateProgressPosition through OnValueChanged, which
            // moves the thumb to match. The next update still counts from _panStartX.
            Value = newValue;

            // 프로그레스 바만 업데이트
            UpdateProgressPosition();

            // 값 변경 이벤트
            ValueChanged?.Invoke(this, new ValueChangedEventArgs(oldValue, newValue));
        }
    }

    /// <summary>
    /// The tap is taken as a fraction of the full grid width, not of the thumb's travel. Tapping at
    /// 150 on a 200-wide grid with a range of 0..100 gives 75.
    /// </summary>
    private void OnTrackTapped(object sender, TappedEventArgs e)
    {
        // 컨테이너 크기가 유효한지 확인
        if (_container.Width <= 0)
            return;

        var tapPosition = e.GetPosition(_container);
        // GetPosition can return null, and in that case the tap changes nothing.
        if (tapPosition != null)
        {
            double tapX = tapPosition.Value.X;

            // 새 X 위치 (수평 탭)
            double newX = Math.Max(0, Math.Min(1, tapX / _container.Width));

            // 값 계산
            double newValue = Minimum + (Maximum - Minimum) * newX;

            // 값 업데이트
            double oldValue = Value;
            Value = newValue;

            // 프로그레스 바만 업데이트
            UpdateProgressPosition();

            // 값 변경 이벤트
            ValueChanged?.Invoke(this, new ValueChangedEventArgs(oldValue, newValue));
        }
    }

    /// <summary>
    /// Called for every change to Value, including those made by the gesture handlers.
    /// </summary>
    private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is HTrackBar trackBar)
        {
            trackBar.UpdateProgressPosition();
        }
    }

    private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is HTrackBar trackBar)
        {
            trackBar.UpdateVisuals();
        }
    }

    /// <summary>
    /// Copies each appearance property onto the child views, then repositions them for the current
    /// Value.
    /// </summary>
    private void UpdateVisuals()
    {
        _track.Color = TrackColor;
        _track.HeightRequest = TrackHeight;
        _track.CornerRadius = (float)TrackHeight / 2;

        _progress.Color = ProgressColor;
        _progress.HeightRequest = TrackHeight;
        _progress.CornerRadius = (float)TrackHeight / 2;

        _thumb.Source = ThumbImage;
        _thumb.WidthRequest = ThumbSize;
        _thumb.HeightRequest = ThumbSize;
        _thumb.CornerRadius = (int)(ThumbSize / 2);

        UpdateLayout();
    }

    /// <summary>
    /// With zero width, as before the first layout, this does nothing; OnSizeChanged and
    /// OnParentSet call it again later.
    /// </summary>
    private void UpdateLayout()
    {
        if (_container.Width > 0)
        {
            // 수평 레이아웃만 조정
            UpdateProgressPosition();
        }
    }

    /// <summary>
    /// The progress width is the clamped ratio times the grid width, and the thumb is centred on
    /// its end, then kept inside the grid. For a range of 0..100, a Value of 50, a width of 200 and
    /// a 24-wide thumb, the bar is 100 wide and the thumb sits at 88. At a Value of 0, the thumb
    /// position of -12 is clamped to 0.
    /// </summary>
    private void UpdateProgressPosition()
    {
        if (_container.Width > 0 && Maximum > Minimum)
        {
            // 값의 비율 계산
            double ratio = (Value - Minimum) / (Maximum - Minimum);
            ratio = Math.Max(0, Math.Min(1, ratio));

            // 컨테이너 너비
            double containerWidth = _container.Width;

            // 프로그레스 바 너비 설정
            double progressWidth = containerWidth * ratio;
            _progress.WidthRequest = progressWidth;

            // 수평 위치 계산 (썸의 중앙이 프로그레스 바 끝에 위치)
            double thumbPosition = progressWidth - (_thumb.Width / 2);

            // 트랙 범위 내로 제한
            thumbPosition = Math.Max(0, Math.Min(containerWidth - _thumb.Width, thumbPosition));

            // 썸 위치 설정 (TranslationX만 사용)
            _thumb.TranslationX = thumbPosition;
        }
    }

    /// <summary>
    /// Queues UpdateLayout on the main thread instead of running it at once. If the grid still has
    /// no width at that point, the later size change does the work.
    /// </summary>
    protected override void OnParentSet()
    {
        base.OnParentSet();
        if (Parent != null)
        {
            // 뷰가 부모에 설정된 후 레이아웃 업데이트
            Device.BeginInvokeOnMainThread(() => { UpdateLayout(); });
        }
    }
}
