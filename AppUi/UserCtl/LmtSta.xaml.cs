/*
 * A status indicator view that shows a caption and a box whose background is white when State is 0
 * and red for any other value. Output holds an IO name that this view itself does not read.
 */
using Microsoft.Maui.Controls;

namespace AppUi.UserCtl;

public partial class LmtSta : ContentView, IViewEx
{
    #region 结构与变量
    /// <summary>
    /// 状态：0-无效，白色；其他-红色
    /// </summary>
    byte _state;

    /// <summary>
    /// 输出，FIO中的IO
    /// </summary>
    string _output = "Out0";

    #endregion
    /// <summary>
    /// 构造
    /// </summary>
    public LmtSta()
	{
		InitializeComponent();
    }
    /// <summary>
    /// 输出IO
    /// </summary>
    public string Output { get => _output; set => _output = value; }
    /// <summary>
    /// 状态：0-无效，白色；其他-红色
    /// </summary>
    public byte State
    {
        get => _state;
        set
        {
            _state = value;
            // Any non-zero byte, e.g. 1 or 255, gives red.
            bv.Background = _state == 0 ? Colors.White : Colors.Red; 
        }
    }
    public string Text { get=>lbl_Text.Text; set=> lbl_Text.Text = value; }
    public string Name { get; set; }
    public object Tag { get; set; }

}
