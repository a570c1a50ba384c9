/*
 * Contract for items that box selection can mark selected or preselected.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        bool selected { get; set; }

        bool preSelected { get; set; }

        Transform transform { get; }
    }
}
