/*
 * Wraps a native sync device: the constructor creates it from the given name, GetTrack hands out
 * one cached ClientTrack per name, Connect and Update forward to native calls, and disposal
 * destroys the native device once. Each string is copied to unmanaged ANSI memory for its native
 * call and freed as soon as that call returns. Update must point
 * Callbacks.DeviceCurrentlyBeingProcessed at this instance before calling sync_update, so the
 * static callbacks reach it.
 */
using System;
using System.Runtime.InteropServices;

namespace DotRocket
{
    public class ClientDevice : Device, IDisposable
    {
        protected unsafe sync_device* device = null;
        protected System.Collections.Generic.Dictionary<string, Track> tracks = null;

        public unsafe ClientDevice(string name)
        {
            // The native call takes a char pointer, so the name is copied into unmanaged ANSI
            // memory; that copy is freed right after the device is created.
            sbyte* name_ = (sbyte*)(Marshal.StringToHGlobalAnsi(name)).ToPointer();

            device = NativeMethods.sync_create_device(name_);
            Marshal.FreeHGlobal((IntPtr)name_);
            tracks = new System.Collections.Generic.Dictionary<string, Track>();
        }

        /// <summary>
        /// Dispose and the finalizer both end in sync_destroy_device; the pointer is cleared
        /// afterwards, so a second call destroys nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.destroy();
            }
            else
            {
                finalize();
            }
        }

        ~ClientDevice()
        {
            this.finalize();
        }

        private void destroy()
        {
            finalize();
        }

        unsafe private void finalize()
        {
            if (device == null)
                return;
            NativeMethods.sync_destroy_device(device);
            device = null;
        }

        public unsafe override Track GetTrack(string name)
        {
            Track track = null;
            // Tracks are cached by name, so the native device is asked for each name only once and
            // later calls return the same ClientTrack object.
            if (!tracks.TryGetValue(name, out track))
            {
                sbyte* name_ = (sbyte*)(Marshal.StringToHGlobalAnsi(name)).ToPointer();
                track = new ClientTrack(NativeMethods.sync_get_track(device, name_));
                Marshal.FreeHGlobal((IntPtr)name_);
                tracks.Add(name, track);
            }

            return track;
        }

        public unsafe override bool Connect(string host, ushort port)
        {
            sbyte* host_ = (sbyte*)(Marshal.StringToHGlobalAnsi(host)).ToPointer();
            int conRet = NativeMethods.sync_connect(device, host_, port);
            Marshal.FreeHGlobal((IntPtr)host_);
            // The native connect reports success as 0, and any other value maps to false.
            return conRet == 0;
        }

        public unsafe override bool Update(int row)
        {
            // The static callbacks act on whichever device is set here.
            Callbacks.DeviceCurrentlyBeingProcessed = this;
            sync_cb cb = sync_cb.Default;
            // A null argument pointer is passed, so the callbacks find this device through the
            // static field set above; the method returns true only when sync_update gives 0.
            return NativeMethods.sync_update(device, row, &cb, null) == 0;
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            // After Dispose the native device is already destroyed, so the finalizer is no longer
            // needed.
            GC.SuppressFinalize(this);
        }
    }
}
