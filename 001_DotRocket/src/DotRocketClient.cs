using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal class ClientTrack : DotRocket.Track
{
        unsafe sync_track* track = null;

        public unsafe ClientTrack(sync_track* track)
        {
            this.track = track;
        }

        public unsafe override Single GetValue(Double time)
        {
            return Module1.sync_get_val(track, time);
        }
}

internal class Callbacks
{
    /// <summary>
    /// The static callbacks below read this field and ignore their arg, so it must point at the
    /// right device before any native call that can invoke them.
    /// </summary>
    public static DotRocket.Device DeviceCurrenltyBeingProcessed = null;
}

internal class Module1
{
    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sync_device* sync_create_device(sbyte* p0);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void sync_destroy_device(sync_device* p0);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe float sync_get_val(sync_track* p0, double p1);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sync_update(sync_device* p0, int p1, sync_cb* p2, void* p3);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sync_track* sync_get_track(sync_device* p0, sbyte* p1);

    [DllImport("rocket")]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int sync_connect(sync_device* p0, sbyte* p1, ushort p2);

    internal unsafe static void cb_pause(void* arg, int row)
    {
                // Any nonzero row becomes true, so pause is requested for every value except 0.
                Callbacks.DeviceCurrenltyBeingProcessed.Pause(Convert.ToBoolean(row == 0 ? 0 : 1));
    }

    internal unsafe static void cb_set_row(void* arg, int row)
    {
                Callbacks.DeviceCurrenltyBeingProcessed.SetRow(row);
    }

    internal unsafe static int cb_is_playing(void* arg)
    {
        // The bool is mapped to the int the native side expects: 1 while playing, 0 otherwise.
        return Callbacks.DeviceCurrenltyBeingProcessed.IsPlaying() ? 1 : 0;
    }

    }
