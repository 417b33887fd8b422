/*
 * Extends System.Timers.Timer with free-form Input, Output and Tag properties.
 */
namespace AppUi.UserCtl
{
    public class TimerEx : System.Timers.Timer
    {
        public string Input { get; set; }
        public string Output { get; set; }
        public object Tag { get; set; }
    }
}
