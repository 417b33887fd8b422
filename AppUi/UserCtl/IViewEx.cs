/*
 * Requires implementers to expose settable Name, Tag and Text properties.
 */
namespace AppUi.UserCtl;

public interface IViewEx
{
    public string Name { get; set; }
    public object Tag { get; set; }
    public string Text { get; set; }
}
