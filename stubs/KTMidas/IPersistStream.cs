// Stand-in for the host framework's KTMidas.IPersistStream: the COM IPersistStream
// contract through which the host saves and loads a device in its show file.
using System;
using System.Runtime.InteropServices;

namespace KTMidas
{
    public interface IPersistStream
    {
        void GetClassID(ref Guid pClassID);
        int IsDirty();
        void Load(UCOMIStream pstm);
        void Save(UCOMIStream pstm, int fClearDirty);
        void GetSizeMax(long pcbSize);
    }
}
