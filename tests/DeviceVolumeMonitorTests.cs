using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlnoZa.Utils;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The monitor hooks a form's window (under Xvfb); the device's stand-in builds the volume
    /// broadcast in unmanaged memory and sends WM_DEVICECHANGE to the form through Mono's
    /// internal XplatUI.SendMessage.
    /// </summary>
    public class DeviceVolumeMonitorTests
    {
        /// <summary>
        /// These are the two WM_DEVICECHANGE events the monitor acts on.
        /// </summary>
        private const int Arrival = 0x8000;
        private const int RemoveComplete = 0x8004;
        /// <summary>
        /// Unit mask 0x14 = 20 sets bits 2 and 4, drives C and E. The events report it as 20.
        /// </summary>
        private const int CAndE = 0x14;

        private static void Broadcast(IntPtr window, int deviceEvent, int kind, int flags)
        {
            // DEV_BROADCAST_VOLUME is five 4-byte fields, so 20 bytes.
            IntPtr volume = Marshal.AllocHGlobal(20);
            try
            {
                // The fields are size, device type (2 is a volume), reserved, unit mask and flags
                // (1 marks media).
                int[] fields = { 20, kind, 0, CAndE, flags };
                Marshal.Copy(fields, 0, volume, fields.Length);
                // Picks the four-parameter overload whose second parameter is the message enum.
                MethodInfo send = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI")
                    .GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .First(m => m.Name == "SendMessage" && m.GetParameters().Length == 4 && m.GetParameters()[1].ParameterType.IsEnum);
                // 0x219 is WM_DEVICECHANGE. The buffer's address travels as lParam.
                send.Invoke(null, new object[] { window, Enum.ToObject(send.GetParameters()[1].ParameterType, 0x219), new IntPtr(deviceEvent), volume });
            }
            finally
            {
                // Freed in finally, so a failed send does not leak it.
                Marshal.FreeHGlobal(volume);
            }
        }

        [Fact]
        public void VolumeArrivalAndRemovalRaiseTheirEventsWithTheUnitMask()
        {
            using (Form form = new Form())
            {
                DeviceVolumeMonitor monitor = new DeviceVolumeMonitor(form.Handle);
                List<string> raised = new List<string>();
                monitor.OnVolumeInserted += mask => raised.Add("arrived " + mask);
                monitor.OnVolumeRemoved += mask => raised.Add("removed " + mask);
                Broadcast(form.Handle, Arrival, 2, 1);
                Broadcast(form.Handle, RemoveComplete, 2, 1);
                Assert.Equal(new[] { "arrived 20", "removed 20" }, raised);
            }
        }

        [Fact]
        public void NothingIsRaisedForOtherDevicesPlainVolumesOrWhileDisabled()
        {
            using (Form form = new Form())
            {
                DeviceVolumeMonitor monitor = new DeviceVolumeMonitor(form.Handle);
                int raised = 0;
                monitor.OnVolumeInserted += mask => raised++;
                Broadcast(form.Handle, Arrival, 1, 1);
                // Type 1 is not a volume, and flags 0 lack the media bit. Neither raises an event.
                Broadcast(form.Handle, Arrival, 2, 0);
                monitor.Enabled = false;
                Broadcast(form.Handle, Arrival, 2, 1);
                Assert.Equal(0, raised);
            }
        }
    }
}
