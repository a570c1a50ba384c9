/*
 * Contract for a tweenable value: progress updates, duration, time-scale flag, completion
 * callback.
 */
namespace UnityEngine.UI.Extensions.Tweens
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();

        void Finished();
    }
}
