/*
 * Checks and restores the registry entries that link the .com extension to the comfile class and
 * give comfile its open command, both through HKEY_CLASSES_ROOT and directly under
 * HKEY_LOCAL_MACHINE. Each Get method opens a key read-only and returns true when the key is
 * missing or its default value, lowercased, differs from the expected text. The matching Set
 * method opens the same key writable, creates it when absent, and writes that text. Any exception
 * is printed to the console and turns into a false result.
 */
using System;

namespace ASP_Troubleshooter.ExtList
{
    class cCOM
    {
        /// <summary>
        /// Returns true when the open command needs repair. A null key means the command key is
        /// absent, so it answers true at once. Otherwise the unnamed default value is read with ""
        /// as fallback, so a key with no default value compares unequal and also answers true.
        /// </summary>
        public bool GetRootFileSetting() {
            bool bCOMRootFileNeeded = false;
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"comfile\shell\open\command", false);
                
                if (subKey == null)
                {
                    bCOMRootFileNeeded = true;
                    return bCOMRootFileNeeded;
                }
                String data = subKey.GetValue("", "").ToString();
                // Lowercasing only matters for letters, and the expected command has none, so this
                // is an exact comparison of the quoted %1 followed by %*.
                if (!data.ToLower().Equals("\"%1\" %*"))
                {
                    bCOMRootFileNeeded = true;
                }                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return bCOMRootFileNeeded;
            }
            return bCOMRootFileNeeded;
        }

        /// <summary>
        /// When bSetSetting is false nothing is read or written and the result is true. When it is
        /// true, the result is true only if a value was written, so a command that already matches
        /// returns false.
        /// </summary>
        public bool SetRootFileSetting(bool bSetSetting)
        {
            bool bFixed = false;
            try
            {
                if (bSetSetting)
                {
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"comfile\shell\open\command", true);

                    if (subKey == null) /// if there is no value, create key
                    {
                        // CreateSubKey also creates missing parents such as comfile\shell. The
                        // writable handle it returns is used straight away to set the default
                        // value.
                        subKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"comfile\shell\open\command", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        subKey.SetValue("", "\"%1\" %*", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                    else if (!subKey.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                    {
                        // Reached when the key exists but its lowercased default value differs
                        // from the expected command, for example an empty value from a key with no
                        // default.
                        subKey.SetValue("", "\"%1\" %*", Microsoft.Win32.RegistryValueKind.String);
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
        /// Returns true when the .com key is missing from HKEY_CLASSES_ROOT or its default value is
        /// not comfile in any case, so "ComFile" passes and "txtfile" fails.
        /// </summary>
        public bool GetRootKeySetting()
        {
            bool bNeedsCOMRootKeySetting = false;
            
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".com", false);
                if (subKey == null)
                {
                    bNeedsCOMRootKeySetting = true;
                    return bNeedsCOMRootKeySetting;
                }

                String data = subKey.GetValue("", "").ToString();
                if (!data.ToLower().Equals("comfile"))
                {
                    bNeedsCOMRootKeySetting = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return bNeedsCOMRootKeySetting;
            }

            return bNeedsCOMRootKeySetting;
        }

        /// <summary>
        /// Creates the .com key when it is absent, or overwrites a default value other than
        /// comfile. It returns true only after such a write and false when the value already
        /// matched or an exception was caught.
        /// </summary>
        public bool SetRootKeySetting(bool bFix)
        {
            bool bFixed = false;

            try
            {   
                
                    Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".com", true);
                    
                    if (subKey == null)
                    {
                        subKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".com", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                        subKey.SetValue("", "comfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
                    else if (!subKey.GetValue("", "").ToString().ToLower().Equals("comfile"))
                    {
                        subKey.SetValue("", "comfile", Microsoft.Win32.RegistryValueKind.String);
                        bFixed = true;
                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return bFixed;
        }

        /// <summary>
        /// Reads HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.com directly, so a per-user entry showing
        /// through HKEY_CLASSES_ROOT cannot hide a missing machine-wide one. The catch does not
        /// return early but falls through to the final return, still false.
        /// </summary>
        public bool GetLMFileSetting()
        {
            bool bNeedsLMKeySetting = false;

            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.com", false);

                if (subKey == null)
                {
                    bNeedsLMKeySetting = true;
                    return bNeedsLMKeySetting;
                }

                String data = subKey.GetValue("", "").ToString();
                if (!data.ToLower().Equals("comfile"))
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
        /// Writes comfile into the machine-wide key whenever it is missing or different. Writing
        /// under HKEY_LOCAL_MACHINE usually needs administrator rights, so a refused open or write
        /// lands in the catch and the result stays false.
        /// </summary>
        public bool SetLMFileSetting(bool bSet)
        {
            bool bFixed = false;

            try
            {  
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\.com", true);
                
                if (subKey == null)
                {
                    subKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Classes\.com", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
                    subKey.SetValue("", "comfile", Microsoft.Win32.RegistryValueKind.String);
                    bFixed = true;
                }
                else if (!subKey.GetValue("", "").ToString().ToLower().Equals("comfile"))
                {
                    subKey.SetValue("", "comfile", Microsoft.Win32.RegistryValueKind.String);
                    bFixed = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return bFixed;
        }
    }
}
