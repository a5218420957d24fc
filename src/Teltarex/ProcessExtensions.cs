/*
 * Finds the process that started a given one by walking a kernel32 Toolhelp snapshot of all
 * processes, matching the child's id and reading the parent id from that entry. The snapshot
 * handle is created, scanned and closed inside one call, so nothing native is kept between calls.
 * The parent is then opened by id through Process.GetProcessById.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace as_bootstrapper.Ui.Teltarex
{
    public static class ProcessExtensions
    {
        const uint TH32CS_SNAPPROCESS = 2;

        /// <summary>
        /// Returns the process that started this one, or null when the snapshot fails or no entry
        /// matches. The snapshot is closed before the parent is looked up.
        /// </summary>
        public static Process ParentProcess(this Process process)
        {
            var parentProcessId = 0;
            var processId = process.Id;

            // Flag 2 asks for a process-only snapshot; the id argument is ignored for that kind of
            // snapshot, so 0 is passed.
            IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            if ( snapshot != IntPtr.Zero)
            {
                PROCESSENTRY32 procInfo = new PROCESSENTRY32();
                // The native enumeration calls need dwSize set to the struct size before
                // Process32First.
                procInfo.dwSize = (uint) Marshal.SizeOf(typeof(PROCESSENTRY32));

                if (Process32First(snapshot, ref procInfo))
                {
                    // The loop stops at the first entry whose id matches and whose parent id is
                    // nonzero, or when Process32Next reports no more entries.
                    do
                    {
                        if (processId == procInfo.th32ProcessID)
                        {
                            parentProcessId = (int)procInfo.th32ParentProcessID;
                        }
                    }
                    while (parentProcessId == 0 && Process32Next(snapshot, ref procInfo));
                }
                CloseHandle(snapshot);

                // A parent id of 0 means no match, so null is returned.
                if (parentProcessId > 0)
                {
                    // GetProcessById throws if the parent has already exited.
                    return Process.GetProcessById (parentProcessId);
                }
            }

            return null;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("kernel32.dll")]
        static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll")]
        static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Field order and types must match the native entry, or the marshaller fills the wrong
        /// fields.
        /// </summary>
        struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }
    }
}
