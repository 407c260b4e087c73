// Stand-in for the host framework's KTMidas.CKT_UCOMISTREAMImpl: a UCOMIStream
// over a MemoryStream, which the device model uses to keep its memory slots.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace KTMidas
{
    public class CKT_UCOMISTREAMImpl : UCOMIStream
    {
        private MemoryStream m_Stream = new MemoryStream();

        public long MS_Seek(long offset, SeekOrigin origin)
        {
            return m_Stream.Seek(offset, origin);
        }

        public int MS_Read(byte[] buffer, int offset, int count)
        {
            return m_Stream.Read(buffer, offset, count);
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = m_Stream.Read(pv, 0, cb);
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            m_Stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt32(pcbWritten, cb);
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            long pos = m_Stream.Seek(dlibMove, (SeekOrigin)dwOrigin);
            if (plibNewPosition != IntPtr.Zero)
                Marshal.WriteInt64(plibNewPosition, pos);
        }

        public void SetSize(long libNewSize)
        {
            m_Stream.SetLength(libNewSize);
        }

        public void CopyTo(UCOMIStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            byte[] buffer = new byte[cb];
            int read = m_Stream.Read(buffer, 0, (int)cb);
            pstm.Write(buffer, read, IntPtr.Zero);
            if (pcbRead != IntPtr.Zero)
                Marshal.WriteInt64(pcbRead, read);
            if (pcbWritten != IntPtr.Zero)
                Marshal.WriteInt64(pcbWritten, read);
        }

        public void Commit(int grfCommitFlags)
        {
            m_Stream.Flush();
        }

        public void Revert()
        {
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG();
            pstatstg.type = 2;
            pstatstg.cbSize = m_Stream.Length;
        }

        public void Clone(out UCOMIStream ppstm)
        {
            CKT_UCOMISTREAMImpl copy = new CKT_UCOMISTREAMImpl();
            m_Stream.WriteTo(copy.m_Stream);
            copy.m_Stream.Position = m_Stream.Position;
            ppstm = copy;
        }
    }
}
