/*
 * Entry point that runs the repairs in a fixed sequence. For each file-type class it passes a Get
 * result, where true means the setting is wrong, straight into the matching Set call. It finishes
 * with the .lnk registry import. The .exe settings are repaired first, and the external program is
 * launched right after them, before the .pif, .com and .scr repairs. A separate static helper
 * overwrites a status text file in the temp folder.
 */
using System;
using ASP_Troubleshooter.ExtList;
using System.IO;
using Microsoft.Win32;
namespace ASP_Troubleshooter
{
    class Program
    {
        /// <summary>
        /// The Set results are not used. The outer catch sees only exceptions that escape a fixer,
        /// and such an exception would skip every step after it.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                cEXE cExeFile = new cEXE();
                cSCR cScrFile = new cSCR();
                cPIF cPifFile = new cPIF();
                cCOM cComFile = new cCOM();
                cLNK cLnkFile = new cLNK();
                cLaunchASP oLaunchASP = new cLaunchASP();

                // Each line is read-then-write: GetRootFileSetting returns true when the command
                // is wrong, and passing that on makes SetRootFileSetting write only in that case.
                cExeFile.SetRootFileSetting(cExeFile.GetRootFileSetting());
                cExeFile.SetRootKeySetting(cExeFile.GetRootKeySetting());
                cExeFile.SetLMFileSetting(cExeFile.GetLMFileSetting());

                // Runs once the .exe associations have been handled. The true argument is what
                // enables the launch.
                oLaunchASP.LaunchASP(true);

                cPifFile.SetRootFileSetting(cPifFile.GetRootFileSetting());
                cPifFile.SetRootKeySetting(cPifFile.GetRootKeySetting());
                cPifFile.SetLMFileSetting(cPifFile.GetLMFileSetting());
               
                cComFile.SetRootFileSetting(cComFile.GetRootFileSetting());
                cComFile.SetRootKeySetting(cComFile.GetRootKeySetting());
                cComFile.SetLMFileSetting(cComFile.GetLMFileSetting());
               
                cScrFile.SetRootFileSetting(cScrFile.GetRootFileSetting());
                cScrFile.SetRootKeySetting(cScrFile.GetRootKeySetting());
                cScrFile.SetLMFileSetting(cScrFile.GetLMFileSetting());

                cLnkFile.FixLNKAssociation();

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
      
        }
        /// <summary>
        /// Replaces the contents of Stat.txt in the temp folder with sMessage. A missing file is
        /// created empty. An existing file has its attributes reset to Normal and is truncated to
        /// zero length. The message is then appended to the now-empty file.
        /// </summary>
        public static void WriteToFile(string sMessage)
        {
            try
            {
                string sPath = System.IO.Path.GetTempPath();
                string sStatFilePath = System.IO.Path.Combine(sPath, "Stat.txt");
                if (!File.Exists(sStatFilePath))
                {
                    FileStream oFileStream = new FileStream(sStatFilePath, FileMode.CreateNew, FileAccess.Write);
                    oFileStream.Close();
                    oFileStream.Dispose();
                }
                else
                {
                    // Resetting the attributes first lets File.Open for writing succeed on a
                    // read-only file.
                    File.SetAttributes(sStatFilePath, System.IO.FileAttributes.Normal);
                    FileStream oFileStream=System.IO.File.Open(sStatFilePath, FileMode.Open);
                    oFileStream.SetLength(0);
                    oFileStream.Flush();
                    oFileStream.Close();
                }
                StreamWriter oStreamWriter = new StreamWriter(sStatFilePath, true);
                oStreamWriter.Write(sMessage);
                oStreamWriter.Close();
                oStreamWriter.Dispose();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
