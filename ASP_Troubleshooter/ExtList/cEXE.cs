/*
 * Repairs how the Windows registry maps the .exe extension. Each Get method reads one association
 * value and returns true when it is missing or differs from the expected text. The matching Set
 * method takes that bool and, when it is true, creates or rewrites the value. Three pairs cover
 * the HKCR exefile open and runas commands, the HKCR .exe default value and HKLM
 * SOFTWARE\Classes\.exe. A Get read that throws is logged and returns false, so the Set that
 * receives it writes nothing. Every comparison lower-cases the stored value first.
 */
using System;
using Microsoft.Win32;

namespace ASP_Troubleshooter.ExtList
{
    public class cEXE
    {
        /// <summary>
        /// Checks the command settings under HKCR\exefile\shell\open\command
        /// and HKCR\exefile\shell\runas\command.
        /// </summary>
        public bool GetRootFileSetting()
        {
            // True means a repair is needed. It starts false, so an exception before any check
            // reads as "leave alone".
            bool bRet = false;
            try
            {
                // Opened read-only. A null key means the subkey does not exist, and that alone
                // counts as needing a repair.
                RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("exefile\\shell\\open\\command", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    // GetValue("", "") reads the key's default value and yields "" when it is
                    // unset, so an empty default fails the comparison and is flagged. The expected
                    // text is the quoted %1 placeholder followed by %*.
                    if (!key.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                    {
                        bRet = true;
                    }
                }
                // The runas command is checked only when the open command passed, because one
                // mismatch is enough to ask for the repair. Example: open is correct and runas is
                // missing, so key2 is null and the result is true.
                if (!bRet)
                {
                    RegistryKey key2 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("exefile\\shell\\runas\\command", false);
                    if (key2 == null)
                    {
                        bRet = true;
                    }
                    else
                    {
                        if (!key2.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                        {
                            bRet = true;
                        }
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
        /// Returns false without touching the registry when bSetSetting is false. Otherwise it
        /// checks open and runas independently, rewrites whichever is missing or wrong, and returns
        /// true if at least one was written. An exception, such as missing write access to HKCR, is
        /// logged and the result so far is returned, so true can come back even when the second key
        /// failed.
        /// </summary>
        public bool SetRootFileSetting(bool bSetSetting)
        {
            bool bRet = false;
            try
            {
                if (bSetSetting)
                {
                    // Opened writable. Without write permission this throws and is handled by the
                    // catch below.
                    RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("exefile\\shell\\open\\command", true);
                    if (key == null)
                    {
                        // CreateSubKey also creates any missing parent keys along the path, such
                        // as exefile\shell, before the default value is set.
                        key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("exefile\\shell\\open\\command", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        key.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                        bRet = true;
                    }
                    else
                    {
                        // A value that is already correct is left alone, so bRet stays false when
                        // nothing changed.
                        if (!key.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                        {
                            key.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                            bRet = true;
                        }
                    }
                    // Runas is checked even after open was just written, unlike the getter, which
                    // stops at the first mismatch.
                    RegistryKey key2 = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("exefile\\shell\\runas\\command", true);
                    if (key2 == null)
                    {
                        key2 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey("exefile\\shell\\runas\\command", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        key2.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                        bRet = true;
                    }
                    else
                    {
                        if (!key2.GetValue("", "").ToString().ToLower().Equals("\"%1\" %*"))
                        {
                            key2.SetValue("", "\"%1\" %*", RegistryValueKind.String);
                            bRet = true;
                        }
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
        /// Returns true when HKCR\.exe is missing or its lower-cased default value is not exefile.
        /// For example, ExeFile passes and an empty default fails.
        /// </summary>
        public bool GetRootKeySetting()
        {
            bool bRet = false;
            
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".exe", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("exefile"))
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
        /// When asked, points .exe back at exefile, creating the key if it is absent. Returns true
        /// only if a value was written.
        /// </summary>
        public bool SetRootKeySetting(bool bSetSetting)
        {
            bool bRet = false;
            try
            {
                if (bSetSetting)
                {
                    RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".exe", true);
                    if (key == null)
                    {
                        key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".exe", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        key.SetValue("", "exefile", RegistryValueKind.String);
                        bRet = true;
                    }
                    else
                    {
                        if (!key.GetValue("", "").ToString().ToLower().Equals("exefile"))
                        {
                            key.SetValue("", "exefile", RegistryValueKind.String);
                            bRet = true;
                        }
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
        /// Same check as GetRootKeySetting, but it reads HKLM\SOFTWARE\Classes\.exe directly, the
        /// machine-wide classes that HKCR merges with the per-user ones.
        /// </summary>
        public bool GetLMFileSetting()
        {
            bool bRet = false;
            try
            {
                RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\.exe", false);
                if (key == null)
                {
                    bRet = true;
                }
                else
                {
                    if (!key.GetValue("", "").ToString().ToLower().Equals("exefile"))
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
        /// Writes under HKLM, which normally needs administrator rights. A denied writable open
        /// throws, is logged, and the method returns false.
        /// </summary>
        public bool SetLMFileSetting(bool bSetSetting)
        {
            bool bRet = false;
            try
            {
                if (bSetSetting)
                {
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\.exe", true);
                    if (key == null)
                    {
                        key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey("SOFTWARE\\Classes\\.exe", RegistryKeyPermissionCheck.ReadWriteSubTree);
                        key.SetValue("", "exefile", RegistryValueKind.String);
                        bRet = true;
                    }
                    else
                    {
                        if (!key.GetValue("", "").ToString().ToLower().Equals("exefile"))
                        {
                            key.SetValue("", "exefile", RegistryValueKind.String);
                            bRet = true;
                        }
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
