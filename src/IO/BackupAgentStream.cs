/*
 * Opens a file through Win32 CreateFile with backup semantics and wraps the handle in a
 * FileStream, for reading in Backup mode or writing in Restore mode. The constructor prefixes the
 * path with the \\?\ long-path marker, calls Open or Create by mode, and keeps both the handle and
 * the stream. Callers read or write through NETFileStream. Dispose closes the stream, which owns
 * the handle, or closes the bare handle when no stream was built.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;

namespace BackupAgent.Utils.IO
{
    /// <summary>
    ///     Provides access to a file for backup or restore purposes
    ///     including security and alternate data streams. File
    ///     access is always sequential.
    /// </summary>
    public sealed class BackupAgentStream : IDisposable
    {
        #region Enumerations
        /// <summary>
        /// A value outside these two matches no case in the constructor, which then opens nothing
        /// and leaves NETFileStream null.
        /// </summary>
        public enum StreamModes
        {
            Backup = 1,
            Restore = 2
        }
        #endregion

        #region Private Constants

        // from winnt.h
        const UInt32 FILE_SHARE_READ = 0x00000001;
        const UInt32 FILE_SHARE_WRITE = 0x00000002;
        const UInt32 FILE_SHARE_DELETE = 0x00000004;

        const UInt32 CREATE_NEW = 1;
        const UInt32 CREATE_ALWAYS = 2;
        const UInt32 OPEN_EXISTING = 3;
        const UInt32 OPEN_ALWAYS = 4;
        const UInt32 TRUNCATE_EXISTING = 5;

        const UInt32 GENERIC_READ = 0x80000000;
        const UInt32 GENERIC_WRITE = 0x40000000;

        const UInt32 FILE_FLAG_NO_BUFFERING = 0x20000000;

        // from winbase.h
        const UInt32 FILE_READ_ATTRIBUTES = 0x0080;
        const UInt32 FILE_WRITE_ATTRIBUTES = 0x0100;

        const uint ERROR_INSUFFICIENT_BUFFER = 0x7A;

        const int FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;
        const int READ_CONTROL = 0x00020000;

        #endregion

        #region Member Variables

        /// <summary>
        /// Stays null for the parameterless constructor.
        /// </summary>
        FileStream m_Stream = null;

        /// <summary>
        /// Owned by m_Stream once that exists. It is kept so Dispose can close it directly when no
        /// stream was built.
        /// </summary>
        IntPtr m_fileHandle = IntPtr.Zero;

        StreamModes m_StreamMode = StreamModes.Backup;

        #endregion

        #region Interface

        /// <summary>Exposes the FileStream object that refers to the opened file</summary>
        public FileStream NETFileStream
        {
            get { return m_Stream; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BackupAgentStream()
        {
        }

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="path">
        ///     The FQN of the file to open in "\\?\drive:\path\name" format.
        /// </param>

        public BackupAgentStream(string path, StreamModes streamMode)
        {
            m_StreamMode = streamMode;

            string fileName = @"\\?\" + path;

            switch (m_StreamMode)
            {
                case StreamModes.Backup:

                    m_fileHandle = Open(fileName);

                    // The final true hands ownership of the handle to the stream, so closing the
                    // stream closes the file.
                    m_Stream = new FileStream(
                        m_fileHandle,
                        FileAccess.Read,
                        true);
                    break;

                case StreamModes.Restore:

                    // Creates or truncates the target and holds it without sharing.
                    m_fileHandle = Create(fileName);

                    m_Stream = new FileStream(
                        m_fileHandle,
                        FileAccess.Write,
                        true);
                    break;
            }
        }

        /// <summary>
        /// A second call finds both fields cleared and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_Stream != null)
            {
                // this call also closes the file handle
                m_Stream.Close();
                m_Stream = null;
                // Cleared without calling CloseHandle because closing the stream already released
                // the handle.
                m_fileHandle = IntPtr.Zero;
            }

            if (m_fileHandle != IntPtr.Zero)
            {
                CloseHandle(m_fileHandle);
                m_fileHandle = IntPtr.Zero;
            }
        }
        #endregion

        #region P/Invokes

        [DllImport("kernel32", SetLastError = true)]
        static extern Boolean CloseHandle(IntPtr hObject);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr CreateFile(
            String FileName,
            UInt32 DesiredAccess,
            UInt32 ShareMode,
            UInt32 SecurityAttributes,
            UInt32 CreationDisposition,
            UInt32 FlagsAndAttributes,
            Int32 hTemplateFile);

        /// <summary>
        /// Opens an existing file for reading while letting others read it.
        /// FILE_FLAG_BACKUP_SEMANTICS lets CreateFile open directories and lets a process holding
        /// the backup privilege pass normal access checks. A zero handle or -1
        /// (INVALID_HANDLE_VALUE) becomes a Win32Exception carrying the system text for the error.
        /// </summary>
        static IntPtr Open(String FileName)
        {
            IntPtr fileHandle = CreateFile(
                FileName,
                GENERIC_READ,
                FILE_SHARE_READ,
                0,
                OPEN_EXISTING,
                FILE_FLAG_BACKUP_SEMANTICS,
                0);

            if (fileHandle == IntPtr.Zero || fileHandle.ToInt32() == -1)
            {
                // Read right after the call; SetLastError = true on the import keeps the code
                // available to Marshal.GetLastWin32Error.
                int LastError = Marshal.GetLastWin32Error();
                Win32Exception ex = new Win32Exception(LastError);
                throw new Win32Exception(LastError, String.Format("Failed to open file {0}. {1}", FileName, ex.Message));
            }

            return fileHandle;
        }

        /// <summary>
        /// CREATE_ALWAYS overwrites any existing file, and share mode 0 blocks other opens until
        /// the handle closes. Failures raise a Win32Exception the same way Open does.
        /// </summary>
        static IntPtr Create(string fileName)
        {
            IntPtr fileHandle = CreateFile(
                fileName,
                GENERIC_WRITE,
                0,
                0,
                CREATE_ALWAYS,
                FILE_FLAG_BACKUP_SEMANTICS,
                0);

            if (fileHandle == IntPtr.Zero || fileHandle.ToInt32() == -1)
            {
                Int32 lastError = Marshal.GetLastWin32Error();
                Win32Exception ex = new Win32Exception(lastError);
                throw new Win32Exception(lastError, String.Format("Failed to create file {0}. {1}", fileName, ex.Message));
            }

            return fileHandle;
        }


        [DllImport("kernel32.dll", SetLastError = true)]
        static extern Int32 GetLastError();

        #endregion
    }
}
