/*
 * Implements a taskbar manager whose constructor initializes the startup guard and then passes the
 * new instance to CompleteConstruction. The progress value and state calls have empty bodies.
 */
using System.Runtime.CompilerServices;

namespace TaskbarProgress
{
  internal partial class TaskbarProgressReporter : AlnoZa.AppFxApi.ITaskbarManager
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TaskbarProgressReporter ()
    {
      // Runs first, so the guard is initialized before the instance is handed to
      // CompleteConstruction.
      InitializeDependencies();
      CompleteConstruction(this);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetProgressValue(int currentValue, int maximumValue)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetProgressState(AlnoZa.Utils.UIProgressState state)
    {
    }
    /// <summary>
    /// Being static and internal, this can also be called without creating a reporter.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeDependencies()
    {
      Diagnostics.StartupGuard.Initialize();
    }
  }
}
