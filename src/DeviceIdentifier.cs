/*
 * Derives a short per-machine identifier from the first non-empty serial it finds: a disk serial,
 * then a baseboard serial, then machine name plus processor count. That value is trimmed, hashed
 * with SHA-256 and cut to 16 hex characters. The result is cached in a static field, so later
 * calls skip the WMI queries.
 */
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace TorreNo;

public static class DeviceIdentifier
{
    private static string? _cachedHwid;

    public static string GetHwid()
    {
        if (!string.IsNullOrEmpty(_cachedHwid))
        {
            return _cachedHwid;
        }

        string raw = GetPrimaryDiskSerialNumber();
        if (string.IsNullOrWhiteSpace(raw))
        {
            raw = GetFallbackHardwareId();
        }

        using var sha256 = SHA256.Create();
        byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(raw.Trim()));
        // Keeps the first 16 uppercase hex characters, which are the first 8 of the 32 hash bytes.
        _cachedHwid = Convert.ToHexString(hash)[..16];
        return _cachedHwid;
    }

    private static string GetPrimaryDiskSerialNumber()
    {
        try
        {
            // Prefers drive index 0 or drives with no index; if none of those has a serial, the
            // second query scans every drive.
            using var searcher = new ManagementObjectSearcher("SELECT SerialNumber, MediaType, Index FROM Win32_DiskDrive WHERE Index = 0 OR Index IS NULL");
            foreach (ManagementObject drive in searcher.Get())
            {
                string? serial = drive["SerialNumber"]?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(serial))
                {
                    return serial;
                }
            }

            using var fallbackSearcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_DiskDrive");
            foreach (ManagementObject drive in fallbackSearcher.Get())
            {
                string? serial = drive["SerialNumber"]?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(serial))
                {
                    return serial;
                }
            }
        }
        catch
        {
        }

        // Any WMI failure is swallowed, so an empty result sends GetHwid to the baseboard
        // fallback.
        return string.Empty;
    }

    private static string GetFallbackHardwareId()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");
            foreach (ManagementObject board in searcher.Get())
            {
                string? serial = board["SerialNumber"]?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(serial))
                {
                    return serial;
                }
            }
        }
        catch
        {
        }

        // Last resort: a machine named PC1 with 8 processors yields PC1-8, which changes if the
        // machine is renamed.
        return $"{Environment.MachineName}-{Environment.ProcessorCount}";
    }
}
