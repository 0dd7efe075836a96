using System;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Watches the caller's window for volumes that arrive or are removed, and raises the matching
    /// event with the unit mask (one bit per drive letter, bit 0 for A:).
    /// </summary>
    public class DeviceVolumeMonitor
    {
        private readonly DeviceNotifications.DeviceNotificationWindow window;

        public event DeviceVolumeAction OnVolumeInserted;
        public event DeviceVolumeAction OnVolumeRemoved;

        /// <summary>
        /// While false, the window's notices raise nothing.
        /// </summary>
        public bool Enabled { get; set; }

        public DeviceVolumeMonitor(IntPtr handle)
        {
            window = new DeviceNotifications.DeviceNotificationWindow(this);
            window.AssignHandle(handle);
            Enabled = true;
        }

        internal void TriggerVolumeEvent(bool arrived, int unitMask)
        {
            DeviceVolumeAction action = arrived ? OnVolumeInserted : OnVolumeRemoved;
            if (action != null)
            {
                action(unitMask);
            }
        }
    }
}
