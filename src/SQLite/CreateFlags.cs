#define USE_NEW_REFLECTION_API
using System;

namespace SQLite
{
    /// <summary>
    /// Values are single bits that combine with |. AllImplicit is ImplicitPK | ImplicitIndex (1 | 2
    /// = 3).
    /// </summary>
    [Flags]
    public enum CreateFlags
    {
        None = 0x000,
        ImplicitPK = 0x001,    // create a primary key for field called 'Id' (Orm.ImplicitPkName)
        ImplicitIndex = 0x002, // create an index for fields ending in 'Id' (Orm.ImplicitIndexSuffix)
        AllImplicit = 0x003,   // do both above

        /// <summary>
        /// A separate bit, so AllImplicit | AutoIncPK gives 7.
        /// </summary>
        AutoIncPK = 0x004      // force PK field to be auto inc
    }
}
