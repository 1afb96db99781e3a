/*
 * Holds the native side of the client. ClientTrack reads values from a native track pointer, and
 * NativeMethods declares the entry points of the rocket library. Three static callbacks forward
 * pause, row and playing-state requests to the device held in Callbacks. The callbacks ignore
 * their arg pointer and rely on DeviceCurrentlyBeingProcessed, which ClientDevice.Update sets
 * before each sync_update.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal class ClientTrack : DotRocket.Track
{
        /// <summary>
        /// Obtained from sync_get_track, and nothing in this class frees it.
        /// </summary>
        unsafe sync_track* track = null;

        public unsafe ClientTrack(sync_track* track)
        {
            this.track = track;
        }

        public unsafe override Single GetValue(Double time)
        {
            // The time is passed through as the row argument of sync_get_val, so fractional rows
            // reach the native side unchanged.
            return NativeMethods.sync_get_val(track, time);
        }
}

internal class Callbacks
{
    /// <summary>
    /// Set by ClientDevice.Update before each native update, it keeps pointing at the last updated
    /// device afterwards.
    /// </summary>
    public static DotRocket.Device DeviceCurrentlyBeingProcessed = null;
}

internal class NativeMethods
{
    /// <summary>
    /// Every import loads rocket and takes raw pointers, so string arguments must already be ANSI
    /// bytes in unmanaged memory.
    /// </summary>
    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sync_device* sync_create_device(sbyte* name);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void sync_destroy_device(sync_device* device);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe float sync_get_val(sync_track* track, double row);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sync_update(sync_device* device, int row, sync_cb* callbacks, void* argument);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sync_track* sync_get_track(sync_device* device, sbyte* name);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sync_connect(sync_device* device, sbyte* host, ushort port);

    internal unsafe static void cb_pause(void* arg, int flag)
    {
                // Any nonzero flag pauses; 0 plays.
                Callbacks.DeviceCurrentlyBeingProcessed.Pause(flag != 0);
    }

    internal unsafe static void cb_set_row(void* arg, int row)
    {
                // The row value from the native side is forwarded unchanged.
                Callbacks.DeviceCurrentlyBeingProcessed.SetRow(row);
    }

    internal unsafe static int cb_is_playing(void* arg)
    {
        // Turns the bool into 1 when playing and 0 otherwise.
        return Callbacks.DeviceCurrentlyBeingProcessed.IsPlaying() ? 1 : 0;
    }

    }
