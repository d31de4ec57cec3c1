/*
 * Flag set for the directions recursive checking spreads; All combines both.
 */
using System;

namespace System.Windows.Forms
{
    // Directions of recursive checking
    [Flags]
    enum CheckDirection
    {
        None = 0,
        Upwards = 1,
        Downwards = 2,
        All = Upwards | Downwards
    }
}
