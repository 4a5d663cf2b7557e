using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("DataSharingFacade")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Tekla_Structures")]
[assembly: AssemblyProduct("DataSharingLibprj")]
[assembly: AssemblyCopyright("Copyright Tekla 2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("f207b7d8-dcbf-4d0f-b436-7519024c6e1b")]

// Version information for an assembly consists of the following four values:
//
//      Major version
//      Minor version 
//      Build number
//      Revision
//
[assembly: AssemblyVersion("9.6.10.2")]
[assembly: AssemblyFileVersion("9.6.10.2")]
