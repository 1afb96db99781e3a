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
    internal delegate void RowCallback(void* arg, int row);
    internal delegate int IsPlayingCallback(void* arg);

    // Held in static fields so that the delegates native code calls are never collected.
    static readonly RowCallback pauseCallback = Module1.cb_pause;
    static readonly RowCallback setRowCallback = Module1.cb_set_row;
    static readonly IsPlayingCallback isPlayingCallback = Module1.cb_is_playing;

    internal static readonly sync_cb Module1Callbacks = new sync_cb
    {
        pause = Marshal.GetFunctionPointerForDelegate(pauseCallback),
        set_row = Marshal.GetFunctionPointerForDelegate(setRowCallback),
        is_playing = Marshal.GetFunctionPointerForDelegate(isPlayingCallback),
    };

    public IntPtr pause;
    public IntPtr set_row;
    public IntPtr is_playing;
}
