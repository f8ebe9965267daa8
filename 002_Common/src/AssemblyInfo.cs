using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

#if DONATION
[assembly: SecurityTransparent]
#endif

[assembly: AssemblyTitle("NASA Dashboard Common")]
[assembly: AssemblyDescription("The common class library used by the NASA Dashboard.")]
[assembly: AssemblyConfiguration( "DONATION"
#if DISRESPECT_BREAKS
+ ", DISRESPECT_BREAKS"
#endif
)]
#if IS_64_BIT
[assembly: AssemblyCompany("Contoso Labs (64-bit)")]
#else
[assembly: AssemblyCompany("Contoso Labs")]
#endif
[assembly: AssemblyProduct("NASA Dashboard and Simulators")]
[assembly: AssemblyCopyright("Copyright © 2008-2009, Contoso Labs, All rights reserved.")]
[assembly: AssemblyTrademark("NASA is a trademark of the National Aeronautics and Space Administration.  Common is part of the NASA Simulators extension.  NeuroBox, Common, Watchdog, and all simulators are protected under copyright laws.")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("1.4.3.2244")]

[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]
[assembly: NeutralResourcesLanguage("en-US")]
[assembly: AllowPartiallyTrustedCallers()]
