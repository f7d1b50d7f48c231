/*
 * GeoInfo holds location details as plain strings: city, region, country, latitude, longitude and
 * Org, all null by default.
 */
using Newtonsoft.Json.Linq;
using System.Net.Http;
using WipeRegUtility.Services;

namespace WipeRegUtility.Models
{
   public sealed class GeoInfo
   {
      public string City { get; set; }
      public string Region { get; set; }
      public string Country { get; set; }
      public string Latitude { get; set; }
      public string Longitude { get; set; }
      public string Org { get; set; }
   }


}
