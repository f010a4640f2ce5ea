using System.Reflection;
using System.Security.Permissions;
using System.Runtime.InteropServices;
[assembly: AssemblyTitle("GraphicsMill")]
[assembly: AssemblyDescription("Application component for visual editing of raster images.")]
[assembly: AssemblyCompany("Dalrivex Inc.")]
[assembly: AssemblyProduct("Dalrivex GraphicsMill")]
[assembly: AssemblyCopyright("Dalrivex Inc. 2000-2010")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("5.5.6")]
[assembly: SecurityPermission(SecurityAction.RequestMinimum, UnmanagedCode=true)]
[assembly: ComVisible(false)]
