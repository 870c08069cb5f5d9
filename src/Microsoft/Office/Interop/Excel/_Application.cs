/*
 * Declares the COM-imported Excel _Application interface with only a Visible property, which
 * GenerateReport sets to false to hide Excel while the report is filled.
 */
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.CodeDom.Compiler;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [TypeIdentifier, ComImport, DefaultMember("_Default"), Guid("000208D5-0000-0000-C000-000000000046")]
    public interface _Application
    {

        bool Visible { [DispId(0x22e), LCIDConversion(0)] get; [param: In] [DispId(0x22e), LCIDConversion(0)] set; }
    }
}
