using System;
using System.IO;
using System.Windows.Forms;

internal static class Program {
    internal static readonly string[] Ids = {"main","alternative","convenient","separate"};
    internal static readonly string[] Names = {"Кыргызча (негизги)","Кыргызча (альтернативдүү)","Кыргызча (ыңгайлуу)","Кыргызча (өзүнчө баскычтар)"};
    internal static Stream Resource(string name) { return typeof(Program).Assembly.GetManifestResourceStream(name); }
    /// <summary>
    /// The native architecture: a 32-bit process on 64-bit Windows sees x86 in PROCESSOR_ARCHITECTURE
    /// and the real one in PROCESSOR_ARCHITEW6432.
    /// </summary>
    static string Architecture { get { return Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") ?? Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"); } }
    internal static bool Supported { get { return Architecture=="x86" || Architecture=="AMD64"; } }
    /// <summary>Windows Installer's codes: 3010 and 1641 are done with a restart needed or started.</summary>
    internal static bool Success(int code) { return code==0 || code==3010 || code==1641; }
    [STAThread] static int Main(string[] args) { Application.EnableVisualStyles(); Application.Run(new SetupForm()); return 0; }
}
