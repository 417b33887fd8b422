/*
 * Draws an equalizer response as a MAUI graphics view. The table is a log-frequency scale from 20
 * Hz to 20 kHz over three equal decades. On it sit a gradient-filled main curve, lines for other
 * high/low-pass channels, round band handles and square high- and low-pass handles. The first
 * successful size allocation runs InitiDrawParameters, which measures the table, sizes the
 * per-pixel buffers and builds default bands and filters through InitiPeq and InitiHlp. Draw
 * passes _mainPeqList and _mainHLpList to FilterCurve.Filter, which fills _yOutList with one value
 * per pixel column, and maps each value around the zero-gain line. The set methods change the
 * shared band and filter arrays and call Invalidate so the next Draw shows them.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;

namespace GarnoNo
{

    public class EqShow : TouchGraphicsView, IDrawable
    {
        /// <summary>
        /// The collections are created here, before any layout, so CurveCount, HlpCount and
        /// AddHlpList can be used before the view is sized. Setting base.Drawable to this makes the
        /// view call Draw to paint.
        /// </summary>
        public EqShow()
        {
            EqItems = new List<Item>();
            HlpItems = new List<Item>();

            _hLpList = new Dictionary<int, Hlp[]>();
            _peqList = new Dictionary<int, Eq[]>();


            base.Drawable = this;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Every allocation invalidates, but InitiDrawParameters measures only until it has
            // succeeded once. After that the table keeps the geometry of that first successful
            // layout.
            base.OnSizeAllocated(width, height);

            InitiDrawParameters();
            Invalidate();
        }

        /// <summary>
        /// Number of pixel columns the curve is sampled at, and the length of _yOutList and the
        /// other per-pixel buffers.
        /// </summary>
        private int _pixl;
        private double[] _yOutList;
        /// <summary>
        /// Pixels per gain unit, used to turn curve values and gains into heights.
        /// </summary>
        private float _ratio;

        private Color _eqBtnColor = Color.FromRgb(241, 209, 90);
        private Color _hpBtnColor= Color.FromRgb(241, 209, 90);
        protected bool _isEqDown;
        protected bool _isHlpDown;

        private int _eqWidth = 10;
        private int _hlpWidth = 10;

        protected bool _isinit;

        private Color _activeItemColor = Color.FromRgb(241, 209, 90);
        public bool IsEqDown { get { return _isEqDown; } }

        public Color EqBtnColor
        {
            get { return _eqBtnColor; }
            set { _eqBtnColor = value; }
        }

        public Color HpBtnColor
        {
            get { return _hpBtnColor; }
            set { _hpBtnColor = value; }
        }

        private PointF _qpl;
        private PointF _qpr;
        private int _optType;
        private bool _itemDrawImage;
        /// <summary>
        /// Index of the selected band, whose circle is filled in DrawItem; PeqCount resets it to 0.
        /// </summary>
        protected int _currEqIndex;
        public float _offsetX;
        public float _offsetY;

        protected List<Item> EqItems;
        protected List<Item> HlpItems;

        /// <summary>
        /// Which handle kind DrawItem highlights: 0 bands, 1 high-pass squares, 2 low-pass squares,
        /// matching Item.Type.
        /// </summary>
        protected int _seletType;
        private Item _selectItem;

        #region 属性
        public int OprateType
        {
            get { return _optType; }
            set { _optType = value; }
        }

        public bool ItemDrawImage
        {
            get { return _itemDrawImage; }
            set { _itemDrawImage = value; }
        }

        public int EqWidth
        {
            get { return _eqWidth; }
            set { _eqWidth = value; }
        }

        public int CurrEqIndex
        {
            get { return _currEqIndex; }
        }


        /// <summary>
        /// Margins between the view edge and the table. They are read only by the first successful
        /// InitiDrawParameters run, so set them before layout.
        /// </summary>
        public float TableLeft { get => _tableLeft; set => _tableLeft = value; }
        public float TableRight { get => _tableRight; set => _tableRight = value; }
        public float TableTop { get => _tableTop; set => _tableTop = value; }
        public float TableBottom { get => _tableBottom; set => _tableBottom = value; }


        public int PeqCount
        {
            get { return _peqCount; }
            set
            {
                // Rebuilds every band at gain 0 with log-spaced centres, and keeps all of them
                // visible because _showNum follows the count.
                _peqCount = value;
                _showNum = _peqCount;
                InitiPeq();
                _currEqIndex = 0;
            }
        }

        public bool IsDrawItem
        {
            get { return _isDrawItem; }
            set { _isDrawItem = value; }
        }

        public bool IsDrawHlpItem
        {
            get { return _isDrawHlpItem; }
            set { _isDrawHlpItem = value; }
        }

        private float RCO_Y;
        private float std_y;

        public Eq[] MainPeqList { get => _mainPeqList;}
        public Hlp[] MainHLpList { get => _mainHLpList; }

        private float RCO_X;

        private float buttonleft;

        private float[] FillY_out;

        private Point[] FillPoints;

        private Point[] Start_EndPoints;

        private float[] Start_X;

        private float[] Start_Y;

        private Point[] _eqPointList;

        public int CurveCount
        {
            get { return _curveCount; }
            set
            {
                _curveCount = value;

                // Setting this again keeps the curves already there. A new curve starts with
                // _peqCount flat bands.
                for (int i = 0; i < _curveCount; i++)
                {
                    // Lowering the count removes no curve.
                    _peqList.TryAdd(i, Array.ConvertAll(new Eq[_peqCount], e => new Eq { Q = 1 }));
                }
            }

        }

        public int HlpCount
        {
            get { return _hLpCount; }
            set
            {
                // InitiHlp rewrites keys 0 to HlpCount-1 with bypassed defaults; higher keys
                // already in HLpList stay.
                _hLpCount = value;

                if (_hLpList == null)
                {
                    _hLpList = new Dictionary<int, Hlp[]>();
                }

                InitiHlp();
            }

        }

        public Dictionary<int, Color> OtherColorList
        {

            get { return _otherColorList; }

            set { _otherColorList = value; }
        }

        public Color MainCurveColor
        {
            get { return _mainCurveColor; }
            set { _mainCurveColor = value; }
        }

        public void AddHlpList(int key, Hlp[] hlp)
        {
            // Dictionary.Add throws on a key that is already present, and InitiHlp fills keys 0 to
            // HlpCount-1. Extra channels therefore need higher keys. DrawOtherCurves draws each
            // added array.
            _hLpList.Add(key, hlp);
        }

        public Dictionary<int, Hlp[]> HLpList
        {
            get { return _hLpList; }
        }

        public Item SelectItem
        {
            get { return _selectItem; }
            set { _selectItem = value; }
        }

        public Item GetItem(int index)
        {
            if (EqItems == null)
                return null;

            // An index past the end gives null; a negative index still reaches the List indexer,
            // which throws.
            if (index > EqItems.Count - 1)
                return null;

            return EqItems[index];
        }

        #endregion

        #region 私有字段初始化 :已经封装

        /// <summary>
        /// 显示均衡器背景区域
        /// </summary>
        private float _tableLeft = 5;

        private float _tableRight = 5;

        private float _tableTop = 5;
        private float _tableBottom = 5;

        /// <summary>
        /// 显示均衡器背景区域宽度
        /// </summary>
        private float _tableWidth = 500;

        /// <summary>
        /// 显示均衡器背景区域高度
        /// </summary>
        protected float _tableHeight = 200;

        /// <summary>
        /// Twelve rows over the 36-unit tick range, so each _offsetY row is 3 gain units.
        /// </summary>
        private int _decCount = 12;

        private int _tickStept = 2;

        /// <summary>
        /// 最大频率
        /// </summary>
        private float _maxHz = 19830;

        /// <summary>
        /// 最小频率
        /// </summary>
        private float _minHz = 19.9f;


        /// <summary>
        /// 对数坐标系统的对数尺度
        /// </summary>
        protected float[] _pStepList = new float[8];

        /// <summary>
        /// PEQ显示棋子移动最小增益值
        /// </summary>
        protected int _minTickGain = -18;
        /// <summary>
        /// The tick range spans the full table height: with ±18, the top edge is +18 and the bottom
        /// edge is −18.
        /// </summary>
        protected int _maxTickGain = 18;

        /// <summary>
        /// PEQ允许数的最小增益值
        /// </summary>
        protected int _minGain = -15;

        /// <summary>
        /// PEQ允许数的最大增益值
        /// </summary>
        protected int _maxGain = 15;

        /// <summary>
        /// PEQ的个数 默认31
        /// </summary>
        private int _peqCount = 31;

        /// <summary>
        /// 主PEQ值 数组
        /// </summary>
        private Eq[] _mainPeqList;

        private Hlp[] _mainHLpList;

        private bool _isDrawItem = true;

        private bool _isDrawHlpItem = true;

        /// <summary>
        /// 默认显示数量
        /// </summary>
        private int _showNum = 31;
        #endregion
        #region 私有字段初始化
        private int _curveCount = 1;
        private int _hLpCount = 1;

        #region 增加的支持多曲线
        /// <summary>
        /// Background colour of channel i's high- and low-pass items, taken by InitiHlp at the same
        /// index.
        /// </summary>
        private Color[] _colorList = new Color[]{Colors.Red,Colors.White, Colors.Green, Colors.Yellow, Colors.Blue,Colors.Black,Colors.Cyan,Colors.LightCoral };

        /// <summary>
        /// 其他曲线Y轴PEQ列表
        /// </summary>
        private Dictionary<int, Eq[]> _peqList;

        private Dictionary<int, Color> _otherColorList;

        /// <summary>
        /// 主曲线的颜色
        /// </summary>
        private Color _mainCurveColor = Color.FromRgb(255, 92, 41);

        private Dictionary<int, Hlp[]> _hLpList;
        #endregion
        #endregion
        public void InitiDrawParameters()
        {
            if (_isinit)
                return;
            // A colour list the page has set before the first layout stays.
            if (_otherColorList == null)
            {
                _otherColorList = new Dictionary<int, Color>();
                _otherColorList.Add(0, Colors.Red);
            }

            // Example: a 510 × 210 view with margins of 5 gives a 500 × 200 table.
            _tableWidth = (float)Width - _tableLeft - _tableRight;
            _tableHeight = (float)Height - _tableTop - _tableBottom;

            //计算垂直和水平方向的间距像素值
            _offsetX = _tableWidth / 3;
            // One _offsetX step per decade from 20 Hz to 20 kHz: 500 / 3 ≈ 166.67 px.
            _offsetY = _tableHeight / _decCount;

            int index = 0;
            // i = 20 gives 166.67 × (1.301 − 1) ≈ 50.2 px, and the loop fills all eight entries up
            // to i = 90.
            for (int i = 20; i < 100; i += 10)
            {
                _pStepList[index] = (float)(_offsetX * (Math.Log10(i) - 1));
                index++;
            }
            // The cast truncates _offsetX before multiplying: 166.67 becomes 166, so _pixl = 498 +
            // 2 = 500.
            _pixl = (int)_offsetX * 3 + 2;
            // Before layout the size can be negative, and a scroll view's first pass gives no height.
            // Returning here leaves _isinit false, so the next size allocation tries again.
            if (_pixl < 0 || _tableHeight <= 0)
            {
                return;
            }

            _yOutList = new double[_pixl];
            _eqPointList = new Point[_pixl];
            float rangY = Math.Abs(_maxTickGain - _minTickGain);

            // atren cancels out: _ratio = _tableHeight × (30 / 36) / 30 = _tableHeight / 36, so
            // the tick range alone sets the scale. For 200 px, _ratio ≈ 5.56 px per unit, and
            // start = 100 + 5 = 105 is the zero-gain line.
            float atren = Math.Abs(_maxGain - _minGain);
            float allowedHeight = _tableHeight * (atren / rangY);
            float start = _tableHeight / 2 + _tableTop;
            _ratio = allowedHeight / Math.Abs(_maxGain - _minGain);

            buttonleft = (int)_tableLeft;
            float buttonRight = (_tableLeft +  _tableWidth);
            RCO_Y = (float)Height;
            std_y = start;
            FillY_out = new float[_pixl];
            FillPoints = new Point[_pixl];
            // The first and last points are pinned to the zero-gain line at the table's left and
            // right edges, with _pixl points between them.
            Start_X = new float[_pixl + 2];
            Start_Y = new float[_pixl + 2];
            Start_X[0] = (int)_tableLeft;
            Start_Y[0] = (int)start;
            Start_X[_pixl + 1] = (int)buttonRight;
            Start_Y[_pixl + 1] = (int)start;

            // Bands and filters are rebuilt here because any earlier PeqCount or HlpCount call ran
            // while _offsetX was still 0.
            InitiPeq();
            InitiHlp();
            _isinit = true;
        }

        public void InitiPeq()
        {
            // With a 500 px table, 31 bands and _eqWidth 10, eqGap = (500 − 300) / 30 ≈ 6.67. Band
            // i then sits at _tableLeft + 16.67 × i, and band 30 sits on the right edge.
            float eqGap = (((_offsetX * 3) - (_peqCount - 1) * _eqWidth)) / (_peqCount - 1);
            Eq[] eQs = new Eq[_peqCount];
            float rangY = Math.Abs(_maxTickGain - _minTickGain);
            float maxtick = Math.Abs(_maxTickGain);

            // With symmetric tick gains this is half the table height, so new bands start on the
            // zero-gain line.
            float offset = _tableHeight * maxtick / rangY;

            if (EqItems == null)
                EqItems = new List<Item>();

            EqItems.Clear();

            for (int i = 0; i < _peqCount; i++)
            {

               float x = _tableLeft + eqGap * i + _eqWidth * i;
               float

                 eqX = x - _tableLeft;
                // f1k / rang equals log2(1000) × eqX / width, and fc = ceil(20 × 2^that). Band 0
                // has eqX 0, so rang is infinite and fc is 20. The middle band gives 20 × 31.6 ≈
                // 633 and the last band 20 × 1000 = 20000.
                float rang = (_offsetX * 3) / eqX;


                float f1k = (float)(Math.Log(1000) / Math.Log(2));
                float fc = (float)Math.Ceiling((float)Math.Pow(2, f1k / rang) * 20);
                // Caps any rounding above 20 kHz that the ceiling gives on the last band.
                if (fc > 20000)
                    fc = 20000;

                float y = _tableTop+offset ;

                eQs[i] = new Eq();
                eQs[i].Type = CurveHead.PEQ_TYPE_PEQ;
                eQs[i].Gain = 0;
                eQs[i].Q = 1;
                eQs[i].Bypass = 0;
                eQs[i].Fc = fc;


                var item = new Item();
                item.Type = 0;
                item.X = x;
                item.Y = y;
                item.Index = i;
                item.Name = i.ToString();
                item.Text = (i + 1).ToString();

                // Bands at or past _showNum stay in the lists but DrawItem skips them.
                if (item.Index >= _showNum)
                    item.Visible = false;

                EqItems.Add(item);

            }

            // The new array replaces the main list, so values set earlier through setEq are lost.
            _mainPeqList = eQs;
        }

        public void InitiHlp()
        {
            // With no channels, only the main array is emptied; HlpItems and HLpList keep what
            // they had.
            if (_hLpCount == 0)
            {
                _mainHLpList = new Hlp[0];
                return;
            }
            float rangY = Math.Abs(_maxTickGain - _minTickGain);
            float maxtick = Math.Abs(_maxTickGain);
            float offset = 0;

            offset = _tableHeight * maxtick / rangY;



            if (HlpItems != null)
                HlpItems.Clear();

            // The squares sit below the zero-gain line: high-pass one _eqWidth down, low-pass two.
            float y = _tableTop + offset;
            for (int i = 0; i < _hLpCount; i++)
            {
                var item = new Item();
                item.Type = 1;
                item.Name = i+"_H";
                item.Text = "H";
                // The left edge is 20 Hz, matching the high-pass default below; the low-pass
                // square sits at the right edge, 20 kHz.
                item.X = _tableLeft;
                item.Y = y + _eqWidth;
                item.Index = i;
                item.BackColor = _colorList[i];
                HlpItems?.Add(item);

                var item2 = new Item();
                item2.Type = 2;
                item2.Name = i + "_L";
                item2.Text = "L";
                item2.X = _tableLeft+ _offsetX*3;
                item2.Y = y + _eqWidth*2;
                item2.Index = i;
                item2.BackColor = _colorList[i];
                HlpItems?.Add(item2);

                // Both filters start bypassed at the ends of the range, slope 0.
                var hlps = new Hlp[2];
                hlps[0] = new Hlp();
                hlps[0].Type = CurveHead.HLP_TYPE_H;
                hlps[0].Bypass = 1;
                hlps[0].Fc = 20;
                hlps[0].Slope = 0;

                hlps[1] = new Hlp();
                hlps[1].Type = CurveHead.HLP_TYPE_L;
                hlps[1].Bypass = 1;
                hlps[1].Fc = 20000;
                hlps[1].Slope = 0;
                // Overwrites whatever was at this key, including arrays added through AddHlpList.
                _hLpList[i] = hlps;
            }
            // _mainHLpList is the same array as key 0, so setHlp also changes HLpList[0].
            // DrawOtherCurves matches that array by reference and skips it.
            _mainHLpList = _hLpList[0];

        }
        private void DrawItem(ICanvas canvas,Item item)
        {
            if (!item.Visible)
                return;

            // Type 0 is a band circle; types 1 and 2 are the high- and low-pass squares.
            if (item.Type == 0)
            {
                if (_seletType == 0)
                    canvas.StrokeColor = item.Index == _currEqIndex ? _activeItemColor : _eqBtnColor;
                else
                    canvas.StrokeColor = _eqBtnColor;

                canvas.FontColor = Colors.Black;
                canvas.StrokeSize = 5;
                // Integer division: _eqWidth 10 gives radius 4, and the selected band's fill
                // radius (10 − 5) / 2 = 2.
                canvas.DrawCircle(item.X, item.Y, _eqWidth / 2 - 1);

                if (item.Index == _currEqIndex)
                {
                    canvas.FillColor = Color.FromRgb(47, 229, 245);
                    canvas.FillCircle(item.X, item.Y, (_eqWidth - 5) / 2);
                }

                canvas.FontSize = 15;
                canvas.DrawString(item.Text, item.X - _eqWidth / 2, item.Y - _eqWidth / 2, _eqWidth, _eqWidth, HorizontalAlignment.Center, VerticalAlignment.Center);
            }
            else
            {
                // The square of the selected filter kind takes _activeItemColor; bands selected
                // (type 0) leave every square in _hpBtnColor.
                if (_seletType == 1)
                {
                    canvas.StrokeColor = item.Type == 1 ? _activeItemColor : _hpBtnColor;
                }
                else if(_seletType == 2)
                {
                    canvas.StrokeColor = item.Type == 2 ? _activeItemColor : _hpBtnColor;
                }
                else
                {
                    canvas.StrokeColor = _hpBtnColor;

                }
                canvas.StrokeSize = 5;
                PathF pathF = new PathF();
                // An outline of side _hlpWidth, centred on the item.
                pathF.MoveTo(item.X - (_hlpWidth / 2), item.Y - _hlpWidth / 2);
                pathF.LineTo(item.X + (_hlpWidth / 2), item.Y - _hlpWidth / 2);
                pathF.LineTo(item.X + (_hlpWidth / 2), item.Y + _hlpWidth / 2);
                pathF.LineTo(item.X - (_hlpWidth / 2), item.Y + _hlpWidth / 2);
                pathF.Close();
                canvas.DrawPath(pathF);

            }
        }
        private void DrawCurveList(ICanvas canvas)
        {
            if (_mainPeqList == null || _mainHLpList == null || _yOutList == null)
                return;

            float bottom = _tableTop + _tableHeight;
            float top = _tableTop;
            canvas.StrokeSize = 1;
            // Each value FilterCurve.Filter writes is scaled by _ratio below as the gain at that
            // pixel column.
            FilterCurve.Filter(_mainPeqList, _peqCount, _mainHLpList, _mainHLpList.Length, _yOutList, _pixl, _minHz, _maxHz);

            PathF lineF = new PathF();
            PathF fillF = new PathF();
            float y0 = Math.Clamp((float)(std_y - _ratio * _yOutList[0]), top, bottom);
            lineF.MoveTo(_tableLeft, y0);
            fillF.MoveTo(_tableLeft, y0);
            float firstY = 0;
            float left = 0;
            for (int i = 0; i < _yOutList.Length; i++)
            {
                float x = _tableLeft + i;
                // With std_y 105 and _ratio 5.56, a value of 6 gives y ≈ 71.7. A value of 30 gives
                // −61.7, which is clamped to the top at 5.
                float y = std_y - _ratio * (float)_yOutList[i];

                // Clamps into the table, _tableTop.._tableTop + _tableHeight.
                if(y> bottom)
                {
                    y = bottom;
                }
                else if(y < top)
                {
                    y = top;
                }
                lineF.LineTo(x, y);

                if (i == 0)
                {
                    left = x;
                     firstY = y;
                }

                // The fill outline runs one pixel above the stroked line.
                fillF.LineTo(x, y-1);
            }

            // Steps down the right edge in 1 px steps, from the first sample's height to the
            // bottom. The next loop runs back along the bottom edge to the left, and Close returns
            // to the start.
            var edgeSteps = (int)(bottom - firstY);
            for (int i = 0; i < edgeSteps; i++)
            {
                fillF.LineTo(_tableLeft + _tableWidth, firstY + i);
            }

            for (int i = 0; i < _tableWidth; i++)
            {
                fillF.LineTo(left + (_tableWidth - i), _tableTop + _tableHeight);
            }

            fillF.Close();

            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            // StartPoint and EndPoint are relative to fillF.Bounds, given to SetFillPaint. The
            // gradient therefore runs from the top to the bottom of the filled area: main colour
            // from 10 % down, fading to dark grey.
            myLinearGradientBrush.StartPoint = new Point(0.5, 0.0);
            //设置终点
            myLinearGradientBrush.EndPoint = new Point(0.5, 1.0);
            GradientStopCollection myGradientStopCollection = new GradientStopCollection();
            myGradientStopCollection.Add(new GradientStop() { Color = _mainCurveColor, Offset = 0.1f });
            myGradientStopCollection.Add(new GradientStop() { Color = Color.FromRgb(42, 42, 42), Offset = 1 });
            myLinearGradientBrush.GradientStops = myGradientStopCollection;

            canvas.SetFillPaint(myLinearGradientBrush, fillF.Bounds);
            canvas.FillPath(fillF);
            canvas.StrokeColor = _mainCurveColor;
            // The fill is painted at the 0.5 alpha set in Draw. Alpha 1 applies from here, for
            // this line, the other curves and the handles.
            canvas.Alpha = 1;
            canvas.DrawPath(lineF);

        }
        /// <summary>
        /// The filter curves of the other channels in HLpList (the outputs a page overlays), each a
        /// line in its OtherColorList colour over the main curve.
        /// </summary>
        private void DrawOtherCurves(ICanvas canvas)
        {
            if (_hLpList == null || _yOutList == null)
                return;
            foreach (var hlp in _hLpList.Where(h => h.Value != _mainHLpList))
            {
                double[] yOut = new double[_pixl];
                // A band count of 0 leaves only that channel's high- and low-pass filters in its
                // curve.
                FilterCurve.Filter(_mainPeqList, 0, hlp.Value, hlp.Value.Length, yOut, _pixl, _minHz, _maxHz);
                PathF lineF = new PathF();
                // Same mapping and clamp as the main curve.
                float Y(int i) => Math.Clamp(std_y - _ratio * (float)yOut[i], _tableTop, _tableTop + _tableHeight);
                lineF.MoveTo(_tableLeft, Y(0));
                for (int i = 1; i < yOut.Length; i++)
                    lineF.LineTo(_tableLeft + i, Y(i));
                // A key with no entry in OtherColorList falls back to the main curve colour.
                canvas.StrokeColor = _otherColorList.TryGetValue(hlp.Key, out var color) ? color : _mainCurveColor;
                canvas.DrawPath(lineF);
            }
        }
        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            canvas.StrokeColor = Colors.DarkGray;
            canvas.StrokeLineCap = LineCap.Round;
            canvas.StrokeLineJoin = LineJoin.Round;

            canvas.StrokeSize = 1;
            canvas.Alpha = 0.5f;
            canvas.Antialias = true;
            // The order sets the layering: main fill and line first, other channels over them,
            // then handles on top.
            DrawCurveList(canvas);
            DrawOtherCurves(canvas);

            if (EqItems == null || HlpItems == null)
                return;

            if (_isDrawItem)
            {
                for (int i = 0; i < EqItems.Count; i++)
                {
                    DrawItem(canvas, EqItems[i]);
                }

            }

            if (_isDrawHlpItem)
            {
                for (int i = 0; i < HlpItems.Count; i++)
                {
                    DrawItem(canvas, HlpItems[i]);
                }
            }
        }

        public void setEq(int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            // eqIndex must be below PeqCount, or the List indexer throws.
            var item = EqItems[eqIndex];

            float rangY = Math.Abs(_maxTickGain - _minTickGain);
            // Gain 6 on a 200 px table gives 5 + 200 × 12 / 36 ≈ 71.7; gain 0 gives the middle,
            // 105.
            item.Y = _tableTop + _tableHeight * (Math.Abs(_maxTickGain - gain) / rangY);

            // Same log mapping as the bands: fc 1000 gives 5 + 2 × 166.67 − 50.2 ≈ 288, and fc 20
            // gives _tableLeft.
            item.X = _tableLeft + ((float)Math.Log10(fc) - 1f) * _offsetX - _pStepList[0];

            _mainPeqList[eqIndex].Gain = gain;
            // The main list keeps Fc truncated to a whole number, while SetOtherEq stores it as
            // given.
            _mainPeqList[eqIndex].Fc = (int)fc;
            _mainPeqList[eqIndex].Type = type;
            _mainPeqList[eqIndex].Q = Qvalue;
            _mainPeqList[eqIndex].Bypass = bypass;
            Invalidate();
        }

        public void setHlp(int type, float fc, byte slope, byte bypass)
        {
            // Channel 0 only. Type 1 is high-pass and type 2 is low-pass; any other type finds no
            // item and changes nothing. Only X moves, and the square keeps its height.
            var item = GetHlpItem(0, type);
            if (item == null)
                return;

            item.X = _tableLeft + ((float)Math.Log10(fc) - 1f) * _offsetX - _pStepList[0];

            if (item.Type == 1)
            {
                // Writes through _mainHLpList, so HLpList[0] changes too.
                _mainHLpList[0].Fc = fc;
                _mainHLpList[0].Slope = slope;
                _mainHLpList[0].Bypass = bypass;
            }
            else
            {
                _mainHLpList[1].Fc = fc;
                _mainHLpList[1].Slope = slope;
                _mainHLpList[1].Bypass = bypass;
            }
            Invalidate();
        }

        private Item GetHlpItem(int index,int type)
        {
            if (HlpItems == null )
                return null;

            // Linear search that returns the first item matching both the channel index and the
            // type.
            for (int i = 0; i < HlpItems.Count; i++)
            {
                if (HlpItems[i].Index == index && HlpItems[i].Type == type)
                {
                    return HlpItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Only the key is checked. eqIndex must be within the curve's bands, _peqCount when
        /// CurveCount added it.
        /// </summary>
        public void SetOtherEq(int index, int eqIndex, byte type, float fc, float gain, float Qvalue, byte bypass)
        {
            if (!_peqList.ContainsKey(index))
                return;
            _peqList[index][eqIndex].Gain = gain;
            _peqList[index][eqIndex].Fc = fc;
            _peqList[index][eqIndex].Type = type;
            _peqList[index][eqIndex].Q = Qvalue;
            _peqList[index][eqIndex].Bypass = bypass;
            Invalidate();
        }

        public void SetOtherHlp(int index, string HorL, float fc, byte slope, byte bypass)
        {
            if (!_hLpList.ContainsKey(index))
                return;
            // Any string other than "H" updates the low-pass entry. Index 0 is the main channel's
            // array, so that changes the main curve. The handles do not move.
            if (HorL == "H")
            {
                _hLpList[index][0].Fc = fc;
                _hLpList[index][0].Slope = slope;
                _hLpList[index][0].Bypass = bypass;
            }
            else
            {
                _hLpList[index][1].Fc = fc;
                _hLpList[index][1].Slope = slope;
                _hLpList[index][1].Bypass = bypass;
            }
            Invalidate();
        }
    }
}
