/*
 * Sends channel numbers through a native infrared call on the stored port, returns fixed carrier
 * and bit-time values, and keeps a singly linked list of native command records.
 */
#nullable disable

using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Net.Sockets;

namespace NativeUtilities
{
    public class IR200LHelper
    {
        private int comPort;
        private unsafe HINSTANCE__* deviceDLL;
        private unsafe command* m_pCommandList;
        private uint carrierFreq = 38000;
        /// <summary>
        /// 14 * 4 evaluates to 56, the value getBitTimey returns.
        /// </summary>
        private uint bitTime = 14 * 4;

        public void SetChannel(string channelNumber, string filename, bool sendEnter, int repeatCount, int buttonDelay)
        {
            // The parameters are passed in a different order from this method's own, with
            // sendEnter last.
            NativeDefs.SendIR200ChannelNumber(comPort, channelNumber, filename, repeatCount, buttonDelay, sendEnter);
        }

        public uint getCarrierFrequency()
        {
            return carrierFreq;
        }

        public uint getBitTimey()
        {
            return bitTime;
        }

        /// <summary>
        /// Appends at the tail by walking the whole list, so each add costs time in proportion to
        /// the list's length.
        /// </summary>
        protected unsafe void AddCommand(command* Command)
        {
            if (this.m_pCommandList == null)
            {
                this.m_pCommandList = Command;
                // Setting next to null ends the list at the new record even if the caller left an
                // old link in it.
                Command->next = null;
            }
            else
            {
                command* p = this.m_pCommandList;
                while (p->next != null)
                {
                    p = p->next;
                }
                p->next = Command;
                Command->next = null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
