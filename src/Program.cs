// Add the using directive for the Microsoft.Win32 namespace.
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;

namespace winpcap_install
{
    class Program
    {
        static void Main(string[] args)
        {
            /// If the service is not there at all, there's little I can do but
            /// create it from scratch, providing to name the driver file is stored
            /// as the binary executable to load even though there's no executable.

            /// However, if the service is already there, it might just be disabled.
            /// Either way, ensure it's in the correct start mode and then try to
            /// start it. It will fail if it's already started.
            string npf_path = @"SYSTEM\CurrentControlSet\services\NPF";
            string sc_exe = System.Environment.GetEnvironmentVariable("SC_EXE") ?? @"C:\Windows\system32\sc.exe";
            // Opening the key writable needs administrator rights; a null key means the service is
            // not registered yet.
            using (var key = Registry.LocalMachine.OpenSubKey(npf_path, true)) {
                if (key == null) {
                    var process = new Process
                    {
                        StartInfo =
                        {
                            FileName = sc_exe,
                            Arguments = "create NPF binPath= system32\\drivers\\npf.sys type= kernel start= auto",
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            RedirectStandardOutput = true
                        }
                    };
                    // Nothing reads the redirected output.
                    process.Start();
                    process.WaitForExit();
                } else {
                    // Sets the value of the Start name-value pair.
                    key.SetValue("Start", "2", RegistryValueKind.DWord);
                }
            }

            // The short pause comes before the start request whichever branch ran above.
            Thread.Sleep(500);
            {
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = sc_exe,
                        Arguments = "start npf",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardOutput = true
                    }
                };
                // If the service is already running, sc.exe fails here, and that failure is not
                // checked.
                process.Start();
                process.WaitForExit();
            }
        }
    }
}
