/*
 * Flag enums for SQLite4Unity3d. Open flags combine an access mode with Create and the mutex,
 * cache and file-protection options. The values from ReadOnly to PrivateCache match SQLite's own
 * open-flag constants.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using BindingFlags = System.Reflection.BindingFlags;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,

        NoMutex = 0x8000,
        FullMutex = 0x10000,
        SharedCache = 0x20000,
        PrivateCache = 0x40000,
        ProtectionComplete = 0x00100000,
        ProtectionCompleteUnlessOpen = 0x00200000,
        ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
        ProtectionNone = 0x00400000
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1,
        ImplicitIndex = 2,
        /// <summary>
        /// AllImplicit is 3, the bitwise OR of ImplicitPK (1) and ImplicitIndex (2).
        /// </summary>
        AllImplicit = 3,
        AutoIncPK = 4
    }
}
