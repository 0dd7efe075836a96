/*
 * Declares a callback that receives a single integer named aMask.
 */
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;

namespace AlnoZa.Utils
{
    public delegate void DeviceVolumeAction(int aMask);
}
