/*
 * Options for a UI gradient: four directions and a Global or Local mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft
    }
    
    public enum GradientMode
    {
        Global,
        Local
    }
}
