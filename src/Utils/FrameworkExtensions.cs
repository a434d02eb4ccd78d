using System.Diagnostics.CodeAnalysis;
using System.Net.Mail;
using TimeZoneConverter;

namespace HabitTrack.Desktop.Utils;

/// <summary>
/// Members of newer .NET versions that the code calls and .NET Framework 4.8 lacks.
/// </summary>
public static class FrameworkExtensions
{
    extension(MailAddress)
    {
        /// <summary>Parses an address; false instead of an exception when it is not valid.</summary>
        public static bool TryCreate(string? address, [NotNullWhen(true)] out MailAddress? result)
        {
            result = null;
            if (string.IsNullOrEmpty(address)) return false;
            try
            {
                result = new MailAddress(address);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }

    extension(TimeZoneInfo zone)
    {
        /// <summary>True when the zone's id is an IANA name (as on Linux), not a Windows one.</summary>
        public bool HasIanaId => TZConvert.KnownIanaTimeZoneNames.Contains(zone.Id);
    }

    extension(TimeZoneInfo)
    {
        public static bool TryConvertWindowsIdToIanaId(string windowsId, [NotNullWhen(true)] out string? ianaId) =>
            TZConvert.TryWindowsToIana(windowsId, out ianaId);
    }
}
