/*
 * Channels a colour picker can edit: RGBA plus hue, saturation, value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.ColorPicker
{
    public enum ColorValues
    {
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
