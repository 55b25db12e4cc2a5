// Stand-in for Windows' sc.exe, the Service Control Manager's command line. It keeps only the two
// commands that winpcap_install calls, "create" and "start", on the services keys of HKLM.
using System;
using Microsoft.Win32;

namespace sc
{
    class Program
    {
        static int Main(string[] args)
        {
            string service_path = @"SYSTEM\CurrentControlSet\services\" + args[1];
            // The word after an option such as "start=".
            string Word(string option)
            {
                return args[Array.IndexOf(args, option) + 1];
            }
            if (args[0] == "create") {
                using (var key = Registry.LocalMachine.CreateSubKey(service_path)) {
                    key.SetValue("ImagePath", Word("binPath="), RegistryValueKind.ExpandString);
                    key.SetValue("Type", Word("type=") == "kernel" ? 1 : 0x10);
                    key.SetValue("Start", Array.IndexOf(new[] { "boot", "system", "auto", "demand", "disabled" }, Word("start=")));
                }
                Console.Error.WriteLine("[SC] CreateService SUCCESS");
                return 0;
            }
            using (var key = Registry.LocalMachine.OpenSubKey(service_path)) {
                if (key == null) {
                    return Fail(1060, "The specified service does not exist as an installed service.");
                }
                if ((int)key.GetValue("Start") == 4) {
                    return Fail(1058, "The service cannot be started, either because it is disabled or because it has no enabled devices associated with it.");
                }
            }
            Console.Error.WriteLine("SERVICE_NAME: " + args[1] + "\n  STATE : 4 RUNNING");
            return 0;
        }

        static int Fail(int code, string message)
        {
            Console.Error.WriteLine("[SC] StartService FAILED " + code + ":\n\n" + message);
            return code;
        }
    }
}
