/*
 * Signs and checks CARLO requests with HMAC-SHA256 over company id, password, version, since-ticks
 * and a validity window. The SAS string is the Base64 hash followed by ?s=start&e=end in UTC
 * ticks, so a checker can rebuild it from the query part and compare.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Pelbevio.InTouch.InTouchService.Contracts.Rest.Models
{
  public static class DtoExtensions
  {
    public static string GenerateSas(this CarloRequestDto dto, string key)
    {
      var start = DateTime.UtcNow;
      var end = start.AddHours(1);

      return GenerateSas(dto, key, start.Ticks, end.Ticks);
    }

    public static bool IsSasValid(this CarloRequestDto dto, string key)
    {
      var nowTicks = DateTime.UtcNow.Ticks;

      // Reads s and e from the part starting at the last '?'; a missing or non-numeric value makes
      // long.Parse throw.
      var nv = HttpUtility.ParseQueryString(dto.Sas.Substring(dto.Sas.LastIndexOf('?')));

      long start = long.Parse(nv["s"]);
      long end = long.Parse(nv["e"]);

      // Because the full string must match, any change to a request field, the key or the window
      // yields a different hash and fails.
      return nowTicks >= start && nowTicks <= end && GenerateSas(dto, key, start, end) == dto.Sas;
    }

    private static string GenerateSas(CarloRequestDto dto, string key, long start, long end)
    {
      using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
      {
        var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(GetMsg(dto, start, end)));

        return string.Format("{0}?s={1}&e={2}", Convert.ToBase64String(hash), start, end);
      }
    }

    private static string GetMsg(CarloRequestDto dto, long start, long end)
    {
      var sb = new StringBuilder();

      sb.Append(dto.CompanyId);
      sb.Append('/');
      sb.Append(dto.ComserverPassword);
      sb.Append('/');
      sb.Append(dto.CarloVersion);
      sb.Append('/');
      sb.Append(dto.SinceTimestamp.Ticks);
      sb.Append('/');
      sb.Append(start);
      sb.Append('/');
      sb.Append(end);

      return sb.ToString();
    }
  }
}
