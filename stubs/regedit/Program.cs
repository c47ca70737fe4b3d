// Stand-in for the Windows registry editor's silent import (regedit.exe /s <file>), so that the
// repair tool's .reg import can run on Mono. It writes through Microsoft.Win32.Registry, which
// Mono keeps in files (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace regedit
{
    class Program
    {
        static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>
        {
            { "HKEY_CLASSES_ROOT", Registry.ClassesRoot },
            { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
            { "HKEY_CURRENT_USER", Registry.CurrentUser },
        };

        static int Main(string[] args)
        {
            string file = args.LastOrDefault(a => !a.Equals("/s", StringComparison.OrdinalIgnoreCase));
            if (file == null || !File.Exists(file))
            {
                Console.WriteLine("regedit: cannot import " + file + ": the file does not exist.");
                return 1;
            }
            // Reads UTF-16 with its byte-order mark, and plain text otherwise.
            List<string> lines = File.ReadAllLines(file, Encoding.UTF8).ToList();
            string header = lines.Count > 0 ? lines[0].Trim() : "";
            if (header != "Windows Registry Editor Version 5.00" && header != "REGEDIT4")
            {
                Console.WriteLine("regedit: cannot import " + file + ": it is not a registry file.");
                return 1;
            }
            try
            {
                Import(lines.Skip(1));
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("regedit: cannot import " + file + ": " + ex.Message);
                return 1;
            }
        }

        static void Import(IEnumerable<string> lines)
        {
            RegistryKey key = null;
            string pending = "";
            foreach (string raw in lines)
            {
                string line = pending + raw.Trim();
                if (line.EndsWith("\\"))
                {
                    pending = line.Substring(0, line.Length - 1);
                    continue;
                }
                pending = "";
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("["))
                {
                    key?.Close();
                    string path = line.Substring(1, line.Length - 2);
                    int slash = path.IndexOf('\\');
                    key = slash < 0 ? Hives[path] : Hives[path.Substring(0, slash)].CreateSubKey(path.Substring(slash + 1));
                    continue;
                }
                int at = 0, start = 0;
                string name = line.StartsWith("@") ? "" : ReadQuoted(line, ref at);
                string data = line.Substring(line.IndexOf('=', at) + 1);
                if (data == "-")
                    key.DeleteValue(name, false);
                else if (data.StartsWith("\""))
                    key.SetValue(name, ReadQuoted(data, ref start), RegistryValueKind.String);
                else if (data.StartsWith("dword:"))
                    key.SetValue(name, unchecked((int)Convert.ToUInt32(data.Substring(6), 16)), RegistryValueKind.DWord);
                else if (data.StartsWith("hex(2):"))
                    key.SetValue(name, Encoding.Unicode.GetString(Bytes(data)).TrimEnd('\0'), RegistryValueKind.ExpandString);
                else if (data.StartsWith("hex"))
                    key.SetValue(name, Bytes(data), RegistryValueKind.Binary);
                else
                    throw new FormatException("unknown value: " + name);
            }
            key?.Close();
        }

        // Reads the quoted string that starts at text[at], undoing the \\ and \" escapes, and
        // leaves at just past its closing quote.
        static string ReadQuoted(string text, ref int at)
        {
            StringBuilder sb = new StringBuilder();
            for (at++; text[at] != '"'; at++)
            {
                if (text[at] == '\\')
                    at++;
                sb.Append(text[at]);
            }
            at++;
            return sb.ToString();
        }

        static byte[] Bytes(string data)
        {
            string hex = data.Substring(data.IndexOf(':') + 1);
            return hex.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(b => Convert.ToByte(b.Trim(), 16)).ToArray();
        }
    }
}
