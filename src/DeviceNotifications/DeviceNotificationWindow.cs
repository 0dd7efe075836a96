/*
 * Listens on a native window for device-change messages and forwards volume arrivals and removals
 * to a DeviceVolumeMonitor. WndProc filters each message in stages: the message id, the monitor's
 * Enabled flag, the event code in WParam, the broadcast kind read from LParam, then a bit in
 * Flags. Only a message that passes every stage reaches TriggerVolumeEvent, with an arrival flag
 * and the unit mask. The static helpers wrap the casts and marshalling, so WndProc holds the
 * monitor as a plain object.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DeviceNotifications
{
    internal partial class DeviceNotificationWindow : NativeWindow
    {
        private const int WM_DEVICECHANGE = 537;
        private object monitor;

        public enum DeviceKind
        {
            Volume = 2
        }

        public enum DeviceEvent
        {
            Arrival = 0x8000,
            RemoveComplete = 0x8004
        }

        /// <summary>
        /// Field order mirrors the native volume broadcast. PtrToStructure fills fields in
        /// sequence, so Reserved must stay to keep UnitMask and Flags at their offsets.
        /// </summary>
        public struct VolumeEvent
        {
            public int Size;
            public DeviceKind Kind;

            private int Reserved;
            public int UnitMask;

            public int Flags;
        }

        /// <summary>
        /// Shared prefix of a broadcast, read first so Kind can be checked before the larger
        /// VolumeEvent is read from the same pointer.
        /// </summary>
        public struct BroadcastHeader
        {
            public int Size;
            public DeviceKind Kind;

            private int Reserved;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DeviceNotificationWindow(AlnoZa.Utils.DeviceVolumeMonitor monitor)
        {
            InitializeDependencies();
            CompleteConstruction(this);
            this.monitor = monitor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMonitorEnabled(object monitor)
        {
            return ((AlnoZa.Utils.DeviceVolumeMonitor)monitor).Enabled;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadStructure(IntPtr pointer, Type structureType)
        {
            return Marshal.PtrToStructure(pointer, structureType);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void NotifyVolumeChange(object monitor, bool arrived, int unitMask)
        {
            ((AlnoZa.Utils.DeviceVolumeMonitor)monitor).TriggerVolumeEvent(arrived, unitMask);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Startup.Bootstrap.Initialize();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            // The base handler runs for every message, including those ignored below, so default
            // processing is never skipped.
            base.WndProc(ref m);

            if (m.Msg != WM_DEVICECHANGE)
            {
                return;
            }

            if (!IsMonitorEnabled(monitor))
            {
                return;
            }

            DeviceEvent deviceEvent = (DeviceEvent)m.WParam.ToInt32();
            if (deviceEvent != DeviceEvent.Arrival && deviceEvent != DeviceEvent.RemoveComplete)
            {
                return;
            }

            BroadcastHeader header = (BroadcastHeader)ReadStructure(m.LParam, typeof(BroadcastHeader));
            if (header.Kind != DeviceKind.Volume)
            {
                return;
            }

            VolumeEvent volume = (VolumeEvent)ReadStructure(m.LParam, typeof(VolumeEvent));
            // Events whose Flags has bit 0 clear are dropped: Flags 0 returns here, while Flags 1
            // continues.
            if ((volume.Flags & 1) == 0)
            {
                return;
            }

            // Arrival yields true and RemoveComplete yields false. UnitMask is passed on
            // unchanged.
            NotifyVolumeChange(monitor, deviceEvent == DeviceEvent.Arrival, volume.UnitMask);
        }
    }
}
