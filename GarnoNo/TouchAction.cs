namespace GarnoNo
{
    /// <summary>
    /// Represents the type of a touch interaction.
    /// </summary>
    public enum TouchAction
    {
        /// <summary>Finger touched down.</summary>
        Down,

        /// <summary>Finger moved while touching.</summary>
        Move,

        /// <summary>Finger lifted off.</summary>
        Up
    }
}
