/*
 * Declares how a control takes a background bitmap and reacts to system theme changes.
 */
using System.Drawing;

namespace AlnoZa.Utils
{
    public interface IBrareniaControl
    {
        void SetBackground(Bitmap bitmap);
        void OnSystemThemeChanged(bool visualStylesEnabled);
    }
}
