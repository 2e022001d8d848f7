// Stand-in for Windows Management Instrumentation (System.Management), which Mono leaves
// unimplemented. Answers Win32_OperatingSystem from /etc/machine-id; any other class is empty.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private const string machineIdPath = "/etc/machine-id";
        private string className;

        public ManagementObjectSearcher(string queryString)
        {
            int from = queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            // Only the class name after FROM is kept; any WHERE clause is ignored, unlike WMI,
            // which filters by it.
            className = from < 0 ? "" : queryString.Substring(from + 6).Trim();
        }

        public IEnumerable<ManagementObject> Get()
        {
            if (!className.Equals("Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                yield break;

            ManagementObject os = new ManagementObject();
            if (File.Exists(machineIdPath))
            {
                DateTime written = File.GetLastWriteTime(machineIdPath);
                int offset = (int)TimeZoneInfo.Local.GetUtcOffset(written).TotalMinutes;
                os.Properties["SerialNumber"] = File.ReadAllText(machineIdPath).Trim();
                // InstallDate here is when machine-id was last written, not the OS install date
                // that WMI reports.
                os.Properties["InstallDate"] = written.ToString("yyyyMMddHHmmss.ffffff") + offset.ToString("+000;-000");
            }
            yield return os;
        }
    }
}
