/*
 * Empty Button behavior whose only member is a parameterless constructor.
 */
using Microsoft.Maui.Controls;

namespace GarnoNo
{
    public class ButtonEx : Behavior<Button>
    {
        public ButtonEx()
        {

        }
    }
}
