/*
 * A plain data record for one item: type, text, name, selection and visibility flags, an arbitrary
 * Tag, position, index and a MAUI background colour. It has no methods.
 */
using Microsoft.Maui.Graphics;

namespace GarnoNo
{
    public class Item
    {
        //滤波器类型，用户自定义，用于区分图形
        public int Type;
        //标题
        public string Text = "";
        //菜单标题
        public string Name;
        //当前是否选中，用于区分是否需要高亮或深色显示
        public bool IsSelect;
        //是否显示
        public bool Visible = true;
        //附加的属性
        public object Tag;
        //坐标值
        public float X;
        public float Y;
        //序列
        public int Index;
        //背景色
        public Color BackColor;
    }
}
