using System;
using System.Diagnostics;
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
    /// <summary>The elevated start, <c>--install N</c>, installs variant N with no window and returns Windows Installer's exit code.</summary>
    [STAThread] static int Main(string[] args) { if(args.Length==2 && args[0]=="--install") return Install(int.Parse(args[1]));
        Application.EnableVisualStyles(); Application.Run(new SetupForm()); return 0; }
    /// <summary>
    /// Writes variant index's package for this Windows to the temp folder and runs msiexec on it
    /// quietly, with a verbose log in CommonApplicationData, where SetupForm's failure message points.
    /// </summary>
    static int Install(int index) { string name=Ids[index]+(Architecture=="x86"?"_i386.msi":"_amd64.msi"), package=Path.Combine(Path.GetTempPath(),name);
        using(var source=Resource(name)) using(var file=File.Create(package)) source.CopyTo(file);
        string log=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"KyrgyzKeyboard-"+DateTime.Now.ToString("yyyyMMdd-HHmmss")+".log");
        using(var process=Process.Start(new ProcessStartInfo("msiexec","/i \""+package+"\" /qn /norestart /l*v \""+log+"\""){UseShellExecute=false})){ process.WaitForExit(); return process.ExitCode; } }
}
