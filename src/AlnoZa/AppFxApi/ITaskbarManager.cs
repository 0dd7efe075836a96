/*
 * Declares taskbar progress states, each non-zero one a single bit, and an interface that sets the
 * progress value against a maximum and sets the state.
 */
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
	public enum TaskbarProgressBarState
	{
		NoProgress		= 0,
		Indeterminate	= 1,
		Normal			= 2,
		Error			= 4,
		Paused			= 8
	}

	public interface ITaskbarManager
	{
		void SetProgressValue( int currentValue, int maximumValue );
		void SetProgressState( UIProgressState state );
	}
}
