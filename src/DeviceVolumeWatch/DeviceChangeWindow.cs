/*
 * Listens for device-change broadcasts on a hidden native window and forwards volume arrivals and
 * removals to a DeviceVolumeMonitor. The constructor creates the window handle so WM_DEVICECHANGE
 * can be delivered to it. WndProc passes a message on only when the monitor is Enabled, the event
 * is arrival or removal-complete, the broadcast describes a volume and the lowest flag bit is set.
 * It then calls TriggerVolumeEvent, passing true for arrival and the unit mask unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AlnoZa.Utils;

namespace DeviceVolumeWatch
{
    internal class DeviceChangeWindow : NativeWindow
    {
        public enum DeviceBroadcastType : int
        {
            DeviceNode = 1,
            Volume = 2,
            Network = 4,
        }

        public enum DeviceBroadcastEvent : int
        {
            DeviceArrival = 0x8000,
            DeviceRemoveComplete = 0x8004,
        }

        /// <summary>
        /// Sequential layout with Pack = 1 keeps fields in declaration order over the unmanaged
        /// volume broadcast, and its first three fields line up with DeviceBroadcastHeader.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct VolumeBroadcastHeader
        {
            public int Size;
            public DeviceBroadcastType DeviceType;
            private int Reserved;
            public int UnitMask;
            public int Flags;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct DeviceBroadcastHeader
        {
            public int Size;
            public DeviceBroadcastType DeviceType;
            private int Reserved;
        }

        private const int WM_DEVICECHANGE = 0x219;
        private object deviceMonitor;

        public DeviceChangeWindow(DeviceVolumeMonitor monitor)
        {
            CreateHandle(new CreateParams());
            deviceMonitor = monitor;
        }

        protected override void WndProc(ref Message m)
        {
            // Default processing runs for every message before the device check.
            base.WndProc(ref m);

            if (m.Msg == WM_DEVICECHANGE)
            {
                DeviceBroadcastEvent direction = (DeviceBroadcastEvent)m.WParam.ToInt32();
                if (((deviceMonitor as DeviceVolumeMonitor).Enabled) && ((direction == DeviceBroadcastEvent.DeviceArrival) || (direction == DeviceBroadcastEvent.DeviceRemoveComplete)))
                {
                    // The common header is read first because the structure behind LParam depends
                    // on the device type, and the larger volume layout is read only once Volume is
                    // confirmed.
                    DeviceBroadcastHeader header = (DeviceBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(DeviceBroadcastHeader));
                    if (header.DeviceType == DeviceBroadcastType.Volume)
                    {
                        VolumeBroadcastHeader volume = (VolumeBroadcastHeader)Marshal.PtrToStructure(m.LParam, typeof(VolumeBroadcastHeader));
                        // Other flag bits are ignored, so Flags 0x3 passes and 0x2 does not.
                        if ((volume.Flags & 0x00000001) != 0)
                        {
                            (deviceMonitor as DeviceVolumeMonitor).TriggerVolumeEvent((direction == DeviceBroadcastEvent.DeviceArrival), volume.UnitMask);
                        }
                    }
                }
            }
        }
    }

}
