/*
 * Checks and repairs the .pif association in three places: the HKCR piffile open command, the HKCR
 * .pif default value and HKLM SOFTWARE\Classes\.pif. Each Get method returns true when its key is
 * missing or holds an unexpected value, and the Set method with the same stem can create or
 * rewrite it. Only the open command is examined here, not runas. Registry failures are caught and
 * logged, and each method returns whatever result it had reached.
 */
using System;
using Microsoft.Win32;
namespace ASP_Troubleshooter.ExtList
{
    class cPIF
    {
        /// <summary>
        /// Returns true when HKCR\piffile\shell\open\command is missing or its default value is not
        /// the quoted %1 command.
        /// </summary>
        public bool GetRootFileSetting()
        {
            bool bRet = false;
            try
            {
                // Opened read-only. An access error here is logged and leaves the result false.
                RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("piffile\\shell\\open\\command", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    // The comparison is lower-cased, so a value that differs only in case counts
                    // as correct.
                    if (!key.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                    {
                        bRet = true;
                    }
                }             
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return bRet;
        }
        /// <summary>
        /// With bSetSetting true, creates or corrects the open command. It returns true only if it
        /// wrote the value, so a value that is already correct returns false.
        /// </summary>
        public bool SetRootFileSetting(bool bSetSetting)
        {
            bool bRet = false;
            try
            {
                if (bSetSetting)
                {
                    RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("piffile\\shell\\open\\command", true);
                    if (key == null)
                    {
                        // CreateSubKey builds any missing parents, piffile itself included, before
                        // the default value is set.
                        key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("piffile\\shell\\open\\command", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        key.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                        bRet = true;
                    }
                    else
                    {
                        if (!key.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                        {
                            key.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                            bRet = true;
                        }
                    }
                }
                else
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return bRet;
        }
        /// <summary>
        /// Returns true when .pif is absent from HKCR or its lower-cased default value is not
        /// piffile. For example, PifFile passes and an empty default fails.
        /// </summary>
        public bool GetRootKeySetting()
        {
            bool bRet = false;
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".pif", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("piffile"))
                    {
                        bRet = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return bRet;
        }
        /// <summary>
        /// Creates HKCR\.pif if needed and sets its default value to piffile when it differs.
        /// Returns true only when it wrote.
        /// </summary>
        public bool SetRootKeySetting(bool bFix)
        {
            bool bRet = false;
            try
            {

                // Opened writable up front, so without write rights the open throws, is logged,
                // and the method returns false.
                RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".pif", true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".pif", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key.SetValue("", "piffile", RegistryValueKind.String);
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("piffile"))
                    {
                        key.SetValue("", "piffile", RegistryValueKind.String);
                        bRet = true;
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Same test as GetRootKeySetting, but read straight from HKLM\SOFTWARE\Classes, whose
        /// entries HKCR shows merged with the per-user classes.
        /// </summary>
        public bool GetLMFileSetting()
        {
            bool bRet = false;
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\.pif", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("piffile"))
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bRet;
        }
        /// <summary>
        /// Machine-wide counterpart of SetRootKeySetting. Writing under HKLM normally needs
        /// administrator rights, and a denied open is logged and returns false.
        /// </summary>
        public bool SetLMFileSetting(bool bSet)
        {
            bool bRet = false;
            try
            {

                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\.pif", true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Classes\\.pif", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    key.SetValue("", "piffile", RegistryValueKind.String);
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("piffile"))
                    {
                        key.SetValue("", "piffile", RegistryValueKind.String);
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bRet;
        }
    }
}
