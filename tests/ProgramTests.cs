using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace winpcap_install.Tests
{
    public class ProgramTests
    {
        const string npf_path = @"SYSTEM\CurrentControlSet\services\NPF";
        static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;

        // Set before any registry call, so that winpcap_install and the sc stand-in share this registry.
        static ProgramTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Environment.SetEnvironmentVariable("SC_EXE", Path.Combine(bin, "sc.exe"));
        }

        [Fact]
        public void CreatesAndStartsMissingService()
        {
            Registry.LocalMachine.DeleteSubKeyTree(npf_path, false);
            Assert.Contains("RUNNING", Run());
            Assert.Equal(1, Value("Type"));
            Assert.Equal(2, Value("Start"));
        }

        [Fact]
        public void EnablesAndStartsDisabledService()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(npf_path)) {
                key.SetValue("Start", 4);
            }
            Assert.Contains("RUNNING", Run());
            Assert.Equal(2, Value("Start"));
        }

        // Opens the key anew: Mono keeps an open key's values as they were.
        static object Value(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(npf_path)) {
                return key.GetValue(name);
            }
        }

        // Runs winpcap_install.exe as a user does; returns sc's answers.
        static string Run()
        {
            var start = new ProcessStartInfo(Path.Combine(bin, "winpcap_install.exe")) { UseShellExecute = false, RedirectStandardError = true };
            return Process.Start(start).StandardError.ReadToEnd();
        }
    }
}
