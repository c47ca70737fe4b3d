/*
 * Restores the .lnk shortcut association by importing a registry script. FixLNKAssociation first
 * clears the registry-tools policy in both HKCU and HKLM. It then decodes an embedded base64
 * payload to bytes, writes them as LnkFileData.reg in the temp folder, and runs regedit silently
 * on that file, waiting for it to finish. Each helper catches and logs its own exceptions, so a
 * failed policy change or file write does not stop the steps after it.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

namespace ASP_Troubleshooter.ExtList
{
    class cLNK
    {
        /// <summary>
        /// The order matters: the policy is cleared before regedit starts, and the file is fully
        /// written and closed before regedit reads it.
        /// </summary>
        public void FixLNKAssociation()
        {
            try
            {
                // Both hives are handled because the policy can be set per user or per machine.
                EnableRegistryEditor(Registry.CurrentUser);
                EnableRegistryEditor(Registry.LocalMachine);
                // Base64 text holding the raw bytes of the .reg file. Convert.FromBase64String
                // turns it back into exactly those bytes, which are written unchanged, with no
                // text encoding applied. Malformed base64 would throw FormatException, which the
                // catch below handles.
                string sLNKData = "//5XAGkAbgBkAG8AdwBzACAAUgBlAGcAaQBzAHQAcgB5ACAARQBkAGkAdABvAHIAIABWAGUAcgBzAGkAbwBuACAANQAuADAAMAANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwALgBsAG4AawBdAA0ACgBAAD0AIgBsAG4AawBmAGkAbABlACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAC4AbABuAGsAXABTAGgAZQBsAGwARQB4AF0ADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAC4AbABuAGsAXABTAGgAZQBsAGwARQB4AFwAewAwADAAMAAyADEANABFAEUALQAwADAAMAAwAC0AMAAwADAAMAAtAEMAMAAwADAALQAwADAAMAAwADAAMAAwADAAMAAwADQANgB9AF0ADQAKAEAAPQAiAHsAMAAwADAAMgAxADQAMAAxAC0AMAAwADAAMAAtADAAMAAwADAALQBDADAAMAAwAC0AMAAwADAAMAAwADAAMAAwADAAMAA0ADYAfQAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXAAuAGwAbgBrAFwAUwBoAGUAbABsAEUAeABcAHsAMAAwADAAMgAxADQARgA5AC0AMAAwADAAMAAtADAAMAAwADAALQBDADAAMAAwAC0AMAAwADAAMAAwADAAMAAwADAAMAA0ADYAfQBdAA0ACgBAAD0AIgB7ADAAMAAwADIAMQA0ADAAMQAtADAAMAAwADAALQAwADAAMAAwAC0AQwAwADAAMAAtADAAMAAwADAAMAAwADAAMAAwADAANAA2AH0AIgANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwALgBsAG4AawBcAFMAaABlAGwAbABFAHgAXAB7ADAAMAAwADIAMQA1ADAAMAAtADAAMAAwADAALQAwADAAMAAwAC0AQwAwADAAMAAtADAAMAAwADAAMAAwADAAMAAwADAANAA2AH0AXQANAAoAQAA9ACIAewAwADAAMAAyADEANAAwADEALQAwADAAMAAwAC0AMAAwADAAMAAtAEMAMAAwADAALQAwADAAMAAwADAAMAAwADAAMAAwADQANgB9ACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAC4AbABuAGsAXABTAGgAZQBsAGwARQB4AFwAewBCAEIAMgBFADYAMQA3AEMALQAwADkAMgAwAC0AMQAxAGQAMQAtADkAQQAwAEIALQAwADAAQwAwADQARgBDADIARAA2AEMAMQB9AF0ADQAKAEAAPQAiAHsAMAAwADAAMgAxADQAMAAxAC0AMAAwADAAMAAtADAAMAAwADAALQBDADAAMAAwAC0AMAAwADAAMAAwADAAMAAwADAAMAA0ADYAfQAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXAAuAGwAbgBrAFwAUwBoAGUAbABsAE4AZQB3AF0ADQAKACIASABhAG4AZABsAGUAcgAiAD0AIgB7AGMAZQBlAGYAZQBhADEAYgAtADMAZQAyADkALQA0AGUAZgAxAC0AYgAzADQAYwAtAGYAZQBjADcAOQBjADQAZgA3ADAAYQBmAH0AIgANAAoAIgBJAGMAbwBuAFAAYQB0AGgAIgA9AGgAZQB4ACgAMgApADoAMgA1ACwAMAAwACwANQAzACwAMAAwACwANwA5ACwAMAAwACwANwAzACwAMAAwACwANwA0ACwAMAAwACwANgA1ACwAMAAwACwANgBkACwAMAAwACwANQAyACwAMAAwACwANgBmACwAMAAwACwANgBmACwAMAAwACwAXAANAAoAIAAgADcANAAsADAAMAAsADIANQAsADAAMAAsADUAYwAsADAAMAAsADcAMwAsADAAMAAsADcAOQAsADAAMAAsADcAMwAsADAAMAAsADcANAAsADAAMAAsADYANQAsADAAMAAsADYAZAAsADAAMAAsADMAMwAsADAAMAAsADMAMgAsADAAMAAsADUAYwAsADAAMAAsADcAMwAsAFwADQAKACAAIAAwADAALAA2ADgALAAwADAALAA2ADUALAAwADAALAA2AGMALAAwADAALAA2AGMALAAwADAALAAzADMALAAwADAALAAzADIALAAwADAALAAyAGUALAAwADAALAA2ADQALAAwADAALAA2AGMALAAwADAALAA2AGMALAAwADAALAAyAGMALAAwADAALAAyAGQALAAwADAALABcAA0ACgAgACAAMwAxACwAMAAwACwAMwA2ACwAMAAwACwAMwA3ACwAMAAwACwAMwA2ACwAMAAwACwAMwA5ACwAMAAwACwAMAAwACwAMAAwAA0ACgAiAEkAdABlAG0ATgBhAG0AZQAiAD0AIgBAAHMAaABlAGwAbAAzADIALgBkAGwAbAAsAC0AMwAwADMAOQA3ACIADQAKACIATQBlAG4AdQBUAGUAeAB0ACIAPQAiAEAAcwBoAGUAbABsADMAMgAuAGQAbABsACwALQAzADAAMwAxADgAIgANAAoAIgBOAHUAbABsAEYAaQBsAGUAIgA9ACIAIgANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwALgBsAG4AawBcAFMAaABlAGwAbABOAGUAdwBcAEMAbwBuAGYAaQBnAF0ADQAKACIARABvAG4AdABSAGUAbgBhAG0AZQAiAD0AIgAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABsAG4AawBmAGkAbABlAF0ADQAKAEAAPQAiAFMAaABvAHIAdABjAHUAdAAiAA0ACgAiAEUAZABpAHQARgBsAGEAZwBzACIAPQBkAHcAbwByAGQAOgAwADAAMAAwADAAMAAwADEADQAKACIARgByAGkAZQBuAGQAbAB5AFQAeQBwAGUATgBhAG0AZQAiAD0AIgBAAHMAaABlAGwAbAAzADIALgBkAGwAbAAsAC0ANAAxADUAMwAiAA0ACgAiAEkAcwBTAGgAbwByAHQAYwB1AHQAIgA9ACIAIgANAAoAIgBOAGUAdgBlAHIAUwBoAG8AdwBFAHgAdAAiAD0AIgAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABsAG4AawBmAGkAbABlAFwAQwBMAFMASQBEAF0ADQAKAEAAPQAiAHsAMAAwADAAMgAxADQAMAAxAC0AMAAwADAAMAAtADAAMAAwADAALQBDADAAMAAwAC0AMAAwADAAMAAwADAAMAAwADAAMAA0ADYAfQAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABsAG4AawBmAGkAbABlAFwAcwBoAGUAbABsAGUAeABdAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABsAG4AawBmAGkAbABlAFwAcwBoAGUAbABsAGUAeABcAEMAbwBuAHQAZQB4AHQATQBlAG4AdQBIAGEAbgBkAGwAZQByAHMAXQANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwAbABuAGsAZgBpAGwAZQBcAHMAaABlAGwAbABlAHgAXABDAG8AbgB0AGUAeAB0AE0AZQBuAHUASABhAG4AZABsAGUAcgBzAFwAQwBvAG0AcABhAHQAaQBiAGkAbABpAHQAeQBdAA0ACgBAAD0AIgB7ADEAZAAyADcAZgA4ADQANAAtADMAYQAxAGYALQA0ADQAMQAwAC0AOAA1AGEAYwAtADEANAA2ADUAMQAwADcAOAA0ADEAMgBkAH0AIgANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwAbABuAGsAZgBpAGwAZQBcAHMAaABlAGwAbABlAHgAXABDAG8AbgB0AGUAeAB0AE0AZQBuAHUASABhAG4AZABsAGUAcgBzAFwATwBwAGUAbgBDAG8AbgB0AGEAaQBuAGkAbgBnAEYAbwBsAGQAZQByAE0AZQBuAHUAXQANAAoAQAA9ACIAewAzADcAZQBhADMAYQAyADEALQA3ADQAOQAzAC0ANAAyADAAOAAtAGEAMAAxADEALQA3AGYAOQBlAGEANwA5AGMAZQA5AGYANQB9ACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAGwAbgBrAGYAaQBsAGUAXABzAGgAZQBsAGwAZQB4AFwAQwBvAG4AdABlAHgAdABNAGUAbgB1AEgAYQBuAGQAbABlAHIAcwBcAHsAMAAwADAAMgAxADQAMAAxAC0AMAAwADAAMAAtADAAMAAwADAALQBDADAAMAAwAC0AMAAwADAAMAAwADAAMAAwADAAMAA0ADYAfQBdAA0ACgBAAD0AIgAiAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABsAG4AawBmAGkAbABlAFwAcwBoAGUAbABsAGUAeABcAEQAcgBvAHAASABhAG4AZABsAGUAcgBdAA0ACgBAAD0AIgB7ADAAMAAwADIAMQA0ADAAMQAtADAAMAAwADAALQAwADAAMAAwAC0AQwAwADAAMAAtADAAMAAwADAAMAAwADAAMAAwADAANAA2AH0AIgANAAoADQAKAFsASABLAEUAWQBfAEMATABBAFMAUwBFAFMAXwBSAE8ATwBUAFwAbABuAGsAZgBpAGwAZQBcAHMAaABlAGwAbABlAHgAXABJAGMAbwBuAEgAYQBuAGQAbABlAHIAXQANAAoAQAA9ACIAewAwADAAMAAyADEANAAwADEALQAwADAAMAAwAC0AMAAwADAAMAAtAEMAMAAwADAALQAwADAAMAAwADAAMAAwADAAMAAwADQANgB9ACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAEkAbgB0AGUAcgBuAGUAdABTAGgAbwByAHQAYwB1AHQAXQANAAoAIgBJAHMAUwBoAG8AcgB0AGMAdQB0ACIAPQAiACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAHAAaQBmAGYAaQBsAGUAXQANAAoAIgBJAHMAUwBoAG8AcgB0AGMAdQB0ACIAPQAiACIADQAKAA0ACgBbAEgASwBFAFkAXwBDAEwAQQBTAFMARQBTAF8AUgBPAE8AVABcAFcAUwBIAEYAaQBsAGUAXQANAAoAIgBJAHMAUwBoAG8AcgB0AGMAdQB0ACIAPQAiACIADQAKAA0ACgBbAEgASwBFAFkAXwBMAE8AQwBBAEwAXwBNAEEAQwBIAEkATgBFAFwAUwBPAEYAVABXAEEAUgBFAFwATQBpAGMAcgBvAHMAbwBmAHQAXABXAGkAbgBkAG8AdwBzAFwAQwB1AHIAcgBlAG4AdABWAGUAcgBzAGkAbwBuAFwARQB4AHAAbABvAHIAZQByAFwAUwBoAGUAbABsACAASQBjAG8AbgBzAF0ADQAKACIAMgA5ACIAPQAtAA0ACgANAAoAWwBIAEsARQBZAF8AQwBMAEEAUwBTAEUAUwBfAFIATwBPAFQAXABTAHkAcwB0AGUAbQBGAGkAbABlAEEAcwBzAG8AYwBpAGEAdABpAG8AbgBzAFwALgBsAG4AawBdAA0ACgAiAEYAaQBsAGUATwBwAGUAcgBhAHQAaQBvAG4AUAByAG8AbQBwAHQAIgA9ACIAcAByAG8AcAA6AFMAeQBzAHQAZQBtAC4ASQB0AGUAbQBUAHkAcABlAFQAZQB4AHQAOwBTAHkAcwB0AGUAbQAuAEYAaQBsAGUATwB3AG4AZQByADsAUwB5AHMAdABlAG0ALgBBAHUAdABoAG8AcgA7AFMAeQBzAHQAZQBtAC4AVABpAHQAbABlADsAUwB5AHMAdABlAG0ALgBTAHUAYgBqAGUAYwB0ADsAUwB5AHMAdABlAG0ALgBDAG8AbQBtAGUAbgB0ADsAUwB5AHMAdABlAG0ALgBEAGEAdABlAE0AbwBkAGkAZgBpAGUAZAA7AFMAeQBzAHQAZQBtAC4ATABpAG4AawAuAFQAYQByAGcAZQB0AFAAYQByAHMAaQBuAGcAUABhAHQAaAAiAA0ACgAiAEYAdQBsAGwARABlAHQAYQBpAGwAcwAiAD0AIgBwAHIAbwBwADoAUwB5AHMAdABlAG0ALgBQAHIAbwBwAEcAcgBvAHUAcAAuAEQAZQBzAGMAcgBpAHAAdABpAG8AbgA7AFMAeQBzAHQAZQBtAC4ASQB0AGUAbQBUAHkAcABlAFQAZQB4AHQAIgANAAoADQAKAA0ACgBbAEgASwBFAFkAXwBDAFUAUgBSAEUATgBUAF8AVQBTAEUAUgBcAFMAbwBmAHQAdwBhAHIAZQBcAE0AaQBjAHIAbwBzAG8AZgB0AFwAVwBpAG4AZABvAHcAcwBcAEMAdQByAHIAZQBuAHQAVgBlAHIAcwBpAG8AbgBcAEUAeABwAGwAbwByAGUAcgBcAEYAaQBsAGUARQB4AHQAcwBcAC4AbABuAGsAXQANAAoADQAKAFsASABLAEUAWQBfAEMAVQBSAFIARQBOAFQAXwBVAFMARQBSAFwAUwBvAGYAdAB3AGEAcgBlAFwATQBpAGMAcgBvAHMAbwBmAHQAXABXAGkAbgBkAG8AdwBzAFwAQwB1AHIAcgBlAG4AdABWAGUAcgBzAGkAbwBuAFwARQB4AHAAbABvAHIAZQByAFwARgBpAGwAZQBFAHgAdABzAFwALgBsAG4AawBcAE8AcABlAG4AVwBpAHQAaABQAHIAbwBnAGkAZABzAF0ADQAKACIAbABuAGsAZgBpAGwAZQAiAD0AaABlAHgAKAAwACkAOgA=";
                // regedit.exe is located through the windir environment variable. If windir is
                // unset, GetEnvironmentVariable returns null and Path.Combine throws
                // ArgumentNullException, which is caught below.
                string sRegEditorPath =Path.Combine(System.Environment.GetEnvironmentVariable("windir"), "regedit.exe");
                // Written to the current user's temp folder, replacing any earlier
                // LnkFileData.reg.
                WriteByteDataIntoFile(Convert.FromBase64String(sLNKData), "LnkFileData.reg", System.IO.Path.GetTempPath());
                // ExecuteProcess adds the /s switch, so regedit imports without a confirmation
                // prompt, and this call blocks until regedit exits.
                ExecuteProcess(sRegEditorPath, Path.Combine(Path.GetTempPath(), "LnkFileData.reg"));
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Sets DisableRegistryTools to "0" under policies\system of the given hive when the value
        /// exists with anything else. A missing value or a missing key is left alone. The key is
        /// opened writable, so on HKLM without administrator rights the open throws and is only
        /// logged.
        /// </summary>
        public void EnableRegistryEditor(RegistryKey oRegistryKey)
        {
            try
            {
                RegistryKey elevationPolicy = oRegistryKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\policies\\system", true);
                if (elevationPolicy != null)
                {
                    object obj = elevationPolicy.GetValue("DisableRegistryTools");
                    // Comparing the string form means a DWORD 0 and a string "0" both count as
                    // already enabled. For example, a DWORD 1 becomes "1" and is rewritten.
                    if (obj != null && !obj.ToString().ToLower().Equals("0"))
                    {
                        // SetValue with a plain string argument stores a REG_SZ value.
                        elevationPolicy.SetValue("DisableRegistryTools", "0");
                        
                    }
                    elevationPolicy.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Runs sProcName with "/s" followed by ProcArgs in quotes, waits for it to exit and
        /// returns its exit code. It returns -1 when starting or waiting throws, for example when
        /// the executable is missing. Example: ProcArgs C:\Temp\LnkFileData.reg becomes the
        /// arguments /s "C:\Temp\LnkFileData.reg", and the quotes keep a path with spaces as one
        /// argument.
        /// </summary>
        public static int ExecuteProcess(string sProcName, string ProcArgs)
        {
            int iExitCode = 0;
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = sProcName;
                p.StartInfo.Arguments = "/s \"" + ProcArgs + "\"";
                // With UseShellExecute true, WindowStyle is honoured, RedirectStandardOutput must
                // stay false, and CreateNoWindow has no effect.
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                p.StartInfo.RedirectStandardOutput = false;
                // With ErrorDialog false, a start failure throws instead of showing a dialog, so
                // the catch below handles it.
                p.StartInfo.ErrorDialog = false;
                p.Start();
                p.WaitForExit();
                // ExitCode is read before Close, because it cannot be read once the process object
                // is closed.
                iExitCode = p.ExitCode;
                p.Close();
                p.Dispose();
            }
            catch (Exception ex)
            {
                iExitCode = -1;
                Console.WriteLine(ex.ToString());
            }
            return iExitCode;
        }
        /// <summary>
        /// Writes bArr to sFilePath\sFileName, creating the folder if it is missing and truncating
        /// any existing file through FileMode.Create. Returns true on success, and false after
        /// logging on any IO or permission error.
        /// </summary>
        public static bool WriteByteDataIntoFile(byte[] bArr, string sFileName, string sFilePath)
        {
            try
            {
                if (!Directory.Exists(sFilePath))
                {
                    Directory.CreateDirectory(sFilePath);
                }
                FileStream oWriteBinFile = new FileStream(Path.Combine(sFilePath, sFileName), FileMode.Create, FileAccess.Write);
                BinaryWriter writer = new BinaryWriter(oWriteBinFile);
                writer.Write(bArr);
                // Closing the writer flushes its buffered bytes and also closes the underlying
                // FileStream.
                writer.Close();
                oWriteBinFile.Dispose();
                oWriteBinFile.Close();
                bArr = null;
                return true;
            }
            catch (Exception _Exp)
            {
                Console.WriteLine("WriteByteDataIntoFile(): {0}", _Exp.Message);
                return false;
            }
        }
    }
}
