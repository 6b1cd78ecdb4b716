/*
 * Declares the COM interface of a Windows Script Host shortcut, so managed code can read and write
 * shortcut properties and load or save shortcut files. ComImport with TypeIdentifier makes the
 * runtime treat it as an embedded interop type, matched to the COM interface through its Guid
 * rather than through an interop assembly. Each member is invoked through COM by its DispId, and
 * string values cross the boundary as BSTR.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// DefaultMember makes FullName the default member, matching the DispId 0 on its getter.
    /// </summary>
    [ComImport, DefaultMember("FullName"), TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShortcut
    {
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(0x3e8)]
        string Arguments { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e8)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x3e9)]
        string Description { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e9)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3e9)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x3ea)]
        string Hotkey { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ea)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ea)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x3eb)]
        string IconLocation { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3eb)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// RelativePath has only a setter, so managed code can write it but cannot read it back.
        /// </summary>
        [DispId(0x3ec)]
        string RelativePath { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ec)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x3ed)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ed)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// WindowStyle is a plain int with no enum, so callers pass the numeric style directly.
        /// </summary>
        [DispId(0x3ee)]
        int WindowStyle { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ee)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ee)] [param: In] set; }
        [DispId(0x3ef)]
        string WorkingDirectory { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ef)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3ef)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Loads an existing shortcut file from PathLink into this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d0)]
        void Load([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
        /// <summary>
        /// Writes the current property values to the shortcut file named by FullName; property
        /// changes are not stored on disk until this is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x7d1)]
        void Save();
    }
}
