/*
 * Starts an installed companion program. It reads InstalledPath from a per-user registry key,
 * appends the executable name and runs that file with the argument sco. A missing key prints a
 * not-installed message, a missing InstalledPath value does nothing, and start failures are only
 * logged.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace ASP_Troubleshooter
{
    class cLaunchASP
    {
        public void LaunchASP(bool bLaunch)
        {
            try
            {
                if (bLaunch)
                {
                    RegistryKey oKey = Registry.CurrentUser.OpenSubKey("Software\\Drarotec\\Advanced System Protector", true);
                    if (oKey != null)
                    {
                        object obj = oKey.GetValue("InstalledPath");
                        if (obj != null)
                        {
                            string sASP_EXE = Path.Combine(obj.ToString(), "AdvancedSystemProtector.exe");                           
                            // Process.Start returns without waiting, so Main carries on with the
                            // remaining repairs while the program runs.
                            Process.Start(sASP_EXE, "sco");
                        }
                        oKey.Close();
                    }
                    else
                    {
                        Console.WriteLine("AdvancedSystemProtector not installed on your system.");
                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
