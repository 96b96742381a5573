/*
 * Tests reach SetupForm only through its public members and by walking its control tree, so they
 * rely on the control layout: radios are ordered by TabIndex, and the install button is the first
 * Button found. The architecture tests temporarily replace the two Windows architecture variables,
 * because Program reads them again on each check. The install test starts the exe elevated with
 * --install and then looks for the package name in the newest log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class SetupFormTests {
    /// <summary>
    /// Depth-first, with each parent yielded before its children, so controls inside nested panels
    /// are found too.
    /// </summary>
    static IEnumerable<Control> All(Control parent) { foreach(Control c in parent.Controls) { yield return c; foreach(var d in All(c)) yield return d; } }
    /// <summary>
    /// Sorting by TabIndex puts the radios in variant order, so index 0 is the main variant and
    /// index 3 is the separate-keys one.
    /// </summary>
    static RadioButton[] Radios(SetupForm form) { return All(form).OfType<RadioButton>().OrderBy(r => r.TabIndex).ToArray(); }
    // The install button comes before the close button in the bottom panel.
    static Button Install(SetupForm form) { return All(form).OfType<Button>().First(); }
    // Runs body with the Windows architecture variables set, then restores them.
    static void WithArchitecture(string architecture, string wow64, Action body) {
        string oldArchitecture = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"), oldWow64 = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
        Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", architecture); Environment.SetEnvironmentVariable("PROCESSOR_ARCHITEW6432", wow64);
        // Restoring happens in finally, so a failed assertion does not leave a changed
        // architecture for later tests; a saved null removes the variable again.
        try { body(); } finally { Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", oldArchitecture); Environment.SetEnvironmentVariable("PROCESSOR_ARCHITEW6432", oldWow64); }
    }

    [Fact] public void LanguageSwitchesTexts() {
        using(var form = new SetupForm()) {
            form.SetLanguage(1);
            Assert.Equal("1. Основной", Radios(form)[0].Text); Assert.Equal("Установить выбранную", Install(form).Text);
            // Both 0 and the out-of-range 7 are expected to give the Kyrgyz texts.
            foreach(int value in new[] {0, 7}) { form.SetLanguage(value); Assert.Equal("1. Негизги", Radios(form)[0].Text); Assert.Equal("Тандалганын орнотуу", Install(form).Text); }
        }
    }

    [Fact] public void SelectingACardChecksOnlyItsRadio() {
        using(var form = new SetupForm()) {
            form.SelectVariant(3);
            Assert.Equal(3, form.Selected); Assert.Equal(new[] {false, false, false, true}, Radios(form).Select(r => r.Checked)); Assert.True(form.ValidSelection());
            Assert.Contains(All(form).OfType<Label>(), l => l.Text.StartsWith("Бул вариант ө, ү, ң үчүн өзүнчө баскычтары бар"));
        }
    }

    /// <summary>
    /// The last case passes because Architecture prefers PROCESSOR_ARCHITEW6432, so x86 with ARM64
    /// there counts as ARM64.
    /// </summary>
    [Theory, InlineData("ARM64", null, false), InlineData("AMD64", null, true), InlineData("x86", null, true), InlineData("x86", "ARM64", false)]
    public void InstallNeedsWindowsX86OrX64(string architecture, string wow64, bool supported) {
        WithArchitecture(architecture, wow64, delegate {
            using(var form = new SetupForm()) {
                Assert.Equal(supported, Install(form).Enabled);
                Assert.Equal(!supported, All(form).OfType<Label>().Any(l => l.Text.Contains("ARM64 колдоого алынбайт")));
            }
        });
    }

    [Fact] public void WindowsInstallerCodes() {
        Assert.True(Program.Success(0)); Assert.True(Program.Success(3010)); Assert.True(Program.Success(1641)); Assert.False(Program.Success(1603));
    }

    // Runs the program's own exe as SetupForm.StartInstall does; the README's test command puts the
    // msiexec stand-in first on PATH.
    [Theory, InlineData("AMD64", "convenient_amd64.msi"), InlineData("x86", "convenient_i386.msi")]
    public void InstallWritesThePackageForThisWindows(string architecture, string package) {
        WithArchitecture(architecture, null, delegate {
            // Index 2 is Ids[2], "convenient", which matches both expected package names; Verb
            // only takes effect with UseShellExecute set to true.
            var start = new ProcessStartInfo(typeof(Program).Assembly.Location, "--install 2") { UseShellExecute = true, Verb = "runas" };
            using(var process = Process.Start(start)) { process.WaitForExit(); Assert.Equal(0, process.ExitCode); }
        });
        // Log names carry a timestamp and earlier runs leave their logs, so only the most recently
        // written one belongs to this run.
        var log = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).GetFiles("KyrgyzKeyboard-*.log").OrderBy(f => f.LastWriteTimeUtc).Last();
        Assert.Contains(package, File.ReadAllText(log.FullName));
    }
}
