/*
 * Attaches to a ring buffer's control block in named shared memory and to the mutex that goes with
 * it. The constructor opens both by name. The getters read head, tail, size and limit fields
 * straight from the mapped block, and setTailPosition writes the tail back. LockMutex and
 * ReleaseMutex wrap the named mutex. ReleaseResources unmaps the view and closes both handles;
 * Dispose does not do this.
 */
#nullable disable

using System;

namespace NativeUtilities
{
    public class RingBufferHelper
    {
        private unsafe RING_BUFFER_CTRL* ringBufferCtrl;
        private unsafe void* hRingMutex;
        private unsafe void* hMappedMemory;

        /// <summary>
        /// Opens the control block and the mutex that the recorder publishes under the ring
        /// buffer's name.
        /// </summary>
        public unsafe RingBufferHelper(string ringBufferName)
        {
            hMappedMemory = NativeDefs.OpenFileMapping(ringBufferName);
            // The control block is read in place through this mapping, so each getter returns the
            // current shared value rather than a copy.
            ringBufferCtrl = (RING_BUFFER_CTRL*)NativeDefs.MapViewOfFile(hMappedMemory);
            // The mutex name is the buffer name plus "Mutex"; for example "Ring1" opens
            // "Ring1Mutex".
            hRingMutex = NativeDefs.OpenMutex(ringBufferName + "Mutex");
        }

        public unsafe void ReleaseResources()
        {
            // Release the mapped view and the Windows handles
            NativeDefs.UnmapViewOfFile(ringBufferCtrl);
            NativeDefs.CloseHandle(hMappedMemory);
            NativeDefs.CloseHandle(hRingMutex);
        }

        public unsafe void LockMutex()
        {
            // Waits on the named mutex with a timeout argument of 10000; ReleaseMutex is the
            // matching release.
            NativeDefs.WaitForSingleObject(hRingMutex, 10000);
        }

        public unsafe long getHeadStreamPosition()
        {
            return ringBufferCtrl->headStreamPosition;
        }

        public unsafe long getHeadFilePosition()
        {
            return ringBufferCtrl->headFilePosition;
        }

        public unsafe long getFileSize()
        {
            return ringBufferCtrl->fileSize;
        }

        public unsafe long getTailPosition()
        {
            return ringBufferCtrl->tailPosition;
        }

        public unsafe long getMaximumRingBufferSize()
        {
            return ringBufferCtrl->maximumRingBufferSize;
        }

        public unsafe void setTailPosition(long tailPosition)
        {
            // The write goes straight into shared memory, so any other mapping of the same name
            // sees it.
            ringBufferCtrl->tailPosition = tailPosition;
        }

        public unsafe void ReleaseMutex()
        {
            NativeDefs.ReleaseMutex(hRingMutex);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
