// Stands in for the GeneXus runtime, which no registry here serves: the string, number and log
// helpers and the HTTP client, written from what src/ calls.
using System;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using GeneXus.Application;
namespace GeneXus.Utils {
   public static class NumberUtil
   {
      /// <summary>
      /// The number at the start of text, read with the given decimal point; 0 when there is none.
      /// </summary>
      public static decimal Val( string text, string decimalPoint )
      {
         string number = Regex.Match( text, @"^\s*[+-]?\d*(" + Regex.Escape( decimalPoint ) + @"\d*)?" ).Value.Trim().Replace( decimalPoint, "." );
         return decimal.TryParse( number, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal value ) ? value : 0;
      }
   }

   public static class StringUtil
   {
      /// <summary>
      /// The number with the given decimals, right-aligned to length.
      /// </summary>
      public static string Str( decimal value, int length, int decimals )
      {
         return value.ToString( "F" + decimals, CultureInfo.InvariantCulture ).PadLeft( length );
      }

      public static string Trim( string text )
      {
         return text.Trim();
      }
   }

   public static class GXUtil
   {
      /// <summary>
      /// There is no event log here: the source and the exception go to standard error.
      /// </summary>
      public static void SaveToEventLog( string source, Exception e )
      {
         Console.Error.WriteLine( source + ": " + e );
      }
   }
}

namespace GeneXus.Http.Client {
   public class GxHttpClient
   {
      private static readonly HttpClient client = new HttpClient();

      public GxHttpClient( IGxContext context )
      {
      }

      public string Host { get; set; }

      public string BaseURL { get; set; }

      /// <summary>
      /// Sends the request to http://{Host}{BaseURL}{name} and waits for the answer.
      /// </summary>
      public void Execute( string method, string name )
      {
         using HttpResponseMessage response = client.Send( new HttpRequestMessage( new HttpMethod( method ), "http://" + Host + BaseURL + name ) );
      }
   }
}
