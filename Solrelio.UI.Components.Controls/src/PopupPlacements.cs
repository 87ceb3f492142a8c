using System;

namespace Solrelio.UI.Components.Controls
{
    /// <summary>
    /// The sides of its target at which a popup may be placed; Any allows all four.
    /// </summary>
    [Flags]
    public enum PopupPlacements
    {
        Bottom = 1,
        Top = 2,
        Right = 4,
        Left = 8,
        Any = Bottom | Top | Right | Left
    }
}
