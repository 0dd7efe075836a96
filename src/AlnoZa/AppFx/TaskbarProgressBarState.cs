/*
 * Lists taskbar progress-bar states; NoProgress is zero and each other state is a distinct single
 * bit.
 */
using System.Windows.Forms;

using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.Languages;

namespace AlnoZa.AppFx
{
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8
    }
}
