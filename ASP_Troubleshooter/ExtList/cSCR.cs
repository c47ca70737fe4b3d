/*
 * Checks and restores the registry entries that link the .scr extension to the scrfile class and
 * set scrfile's open command to run the file with /S, both through HKEY_CLASSES_ROOT and under
 * HKEY_LOCAL_MACHINE. Get methods return true when a key is absent or its lowercased default value
 * differs from the expected text. Set methods act only when their argument is true: they create or
 * overwrite the key and report whether they wrote. SetRootFileSetting is the exception, returning
 * true when told not to act. Exceptions are printed to the console and give false.
 */
using System;

namespace ASP_Troubleshooter.ExtList
{
    class cSCR
    {
        /// <summary>
        /// Because the stored command is lowercased before comparing with "\"%1\" /s", the "\"%1\"
        /// /S" that SetRootFileSetting writes passes this check, and so does a stored lowercase /s.
        /// </summary>
        public bool GetRootFileSetting()
        {
            bool bSettingNeeded = false;
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"scrfile\shell\open\command", false);

                if (subKey == null)
                {
                    bSettingNeeded = true;
                    return bSettingNeeded;
                }

                String data = subKey.GetValue("", "").ToString();

                if (!data.ToLower().Equals("\"%1\" /s"))
                {
                    bSettingNeeded = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return bSettingNeeded;
            }

            return bSettingNeeded;
        }

        /// <summary>
        /// With bSetSetting false nothing is written and the result is true. With true, a missing
        /// or differing command is written as "\"%1\" /S" and true is returned. A command that
        /// already matches returns false.
        /// </summary>
        public bool SetRootFileSetting(bool bSetSetting)
        {
            bool bFixed = false;
            try
            {
                if (bSetSetting)
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"scrfile\shell\open\command", true);

                    if (subKey == null)
                    {
                        subKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"scrfile\shell\open\command", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        subKey.SetValue("", "\"%1\" /S", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                    else if (!subKey.GetValue("", "").ToString().ToLower().Equals("\"%1\" /s"))
                    {
                        // Example: a stored "\"%1\" /c" lowercases to a different string, so it is
                        // replaced here and bFixed becomes true.
                        subKey.SetValue("", "\"%1\" /S", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                }
                else
                {
                    bFixed = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return bFixed;
            }
            return bFixed;
        }

        /// <summary>
        /// Returns true when the .scr key is missing or its default value is not scrfile ignoring
        /// case, so "ScrFile" passes and "txtfile" fails.
        /// </summary>
        public bool GetRootKeySetting()
        {
            bool bNeedsSCRRootKeySetting = false;
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".scr", false);

                if (subKey == null)
                {
                    bNeedsSCRRootKeySetting = true;
                    return bNeedsSCRRootKeySetting;
                }

                String data = subKey.GetValue("", "").ToString();

                if (!data.ToLower().Equals("scrfile"))
                {
                    bNeedsSCRRootKeySetting = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return bNeedsSCRRootKeySetting;
            }

            return bNeedsSCRRootKeySetting;
        }

        /// <summary>
        /// With bSetSetting false nothing is written and the result is false, unlike
        /// SetRootFileSetting, which returns true in that case. With true, the result says whether
        /// the value was written.
        /// </summary>
        public bool SetRootKeySetting(bool bSetSetting)
        {
            bool bFixed = false;

            try
            {
                if (bSetSetting)
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@".scr", true);

                    if (subKey == null) /// if there is no value, create key
                    {
                        subKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@".scr", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        subKey.SetValue("", "scrfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                    else if (!subKey.GetValue("", "").ToString().ToLower().Equals("scrfile"))
                    {
                        subKey.SetValue("", "scrfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return bFixed;
        }

        /// <summary>
        /// Reads the machine-wide class entry HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.scr, which
        /// per-user data can overlay in HKEY_CLASSES_ROOT. On an exception it falls through to the
        /// final return, giving false.
        /// </summary>
        public bool GetLMFileSetting()
        {
            bool bNeedsLMKeySetting = false;
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.scr", false);

                if (subKey == null)
                {
                    bNeedsLMKeySetting = true;
                    return bNeedsLMKeySetting;
                }

                String data = subKey.GetValue("", "").ToString();
                if (!data.ToLower().Equals("scrfile"))
                {
                    bNeedsLMKeySetting = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bNeedsLMKeySetting;
        }

        /// <summary>
        /// Writes scrfile into the machine-wide .scr key only when bSetSetting is true and the
        /// value is missing or different. CreateSubKey supplies a writable handle when the key does
        /// not exist.
        /// </summary>
        public bool SetLMFileSetting(bool bSetSetting)
        {
            bool bFixed = false;

            try
            {
                if (bSetSetting)
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.scr", true);

                    if (subKey == null)
                    {
                        subKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\.scr", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        subKey.SetValue("", "scrfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                    else if (!subKey.GetValue("", "").ToString().ToLower().Equals("scrfile"))
                    {
                        subKey.SetValue("", "scrfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is printed here, without the stack trace that the catches in
                // the class-root methods print.
                Console.WriteLine(ex.Message);
            }

            return bFixed;
        }
    }
}
