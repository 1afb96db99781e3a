using System;
using System.Runtime.InteropServices;

/// <summary>Opaque native device of the sync library, used only through pointers.</summary>
public struct sync_device
{
}

/// <summary>Opaque native track of the sync library, used only through pointers.</summary>
internal struct sync_track
{
}

/// <summary>
/// The callbacks sync_update calls, in the native order: pause, set row, is playing.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct sync_cb
{
    internal delegate void IntCallback(void* arg, int value);
    internal delegate int IsPlayingCallback(void* arg);

    // Held in static fields so that the delegates native code calls are never collected.
    static readonly IntCallback pauseCallback = NativeMethods.cb_pause;
    static readonly IntCallback setRowCallback = NativeMethods.cb_set_row;
    static readonly IsPlayingCallback isPlayingCallback = NativeMethods.cb_is_playing;

    internal static readonly sync_cb Default = new sync_cb
    {
        pause = Marshal.GetFunctionPointerForDelegate(pauseCallback),
        set_row = Marshal.GetFunctionPointerForDelegate(setRowCallback),
        is_playing = Marshal.GetFunctionPointerForDelegate(isPlayingCallback),
    };

    public IntPtr pause;
    public IntPtr set_row;
    public IntPtr is_playing;
}
