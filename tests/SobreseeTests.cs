/*
 * Each test builds a fresh SQLite database and settings file, points the runtime at it, runs the
 * procedures and checks the request line that a loopback listener catches. Settings makes the
 * database and its JSON file. Listen opens a one-shot listener whose port Settings writes into the
 * HOST parameter, and Received waits for the request. Main gets the settings path through a
 * "\config:" argument, while the other tests set the static ConfigFileName directly.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GeneXus.Programs;
using Microsoft.Data.Sqlite;
using Xunit;

// GeneXus.Configuration.Config.ConfigFileName is static: these tests run one at a time, in this class.
public class SobreseeTests
{
   /// <summary>
   /// One temp directory serves the whole run, and each database and settings file in it takes a
   /// new GUID name, so no two cases share data.
   /// </summary>
   private static readonly string Dir = Directory.CreateTempSubdirectory( "sobresee" ).FullName;

   // A settings file for a new database, made from src/schema.sql when withSchema is set.
   private static string Settings( bool withSchema, int port = 0 )
   {
      string name = Path.Combine( Dir, Guid.NewGuid().ToString() );
      using ( SqliteConnection db = new SqliteConnection( "Data Source=" + name + ".db" ) )
      {
         db.Open();
         SqliteCommand command = db.CreateCommand();
         // Without a schema, a trivial SELECT creates the file with no tables, so any lookup fails
         // with "no such table". With one, it adds an Empresa row (15, 20123456789) and the
         // BASEURL and HOST parameters, and HOST carries the listener's port.
         command.CommandText = withSchema ? File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "schema.sql" ) ) + "INSERT INTO Empresa VALUES (15, 20123456789); INSERT INTO Parametros VALUES ('BASEURL', '/app/'), ('HOST', '127.0.0.1:" + port + "');" : "SELECT 1";
         command.ExecuteNonQuery();
      }
      File.WriteAllText( name + ".json", JsonSerializer.Serialize( new { DataStores = new { Default = "Data Source=" + name + ".db" } } ) );
      return name + ".json";
   }

   // A loopback listener that answers one request with 200 and gives its request line.
   private static Task<string> Listen( out int port )
   {
      TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
      listener.Start();
      // Port 0 lets the system choose a free port, which is read back here so it can go into HOST.
      port = ((IPEndPoint) listener.LocalEndpoint).Port;
      return Task.Run( ( ) =>
      {
         using TcpClient client = listener.AcceptTcpClient();
         StreamReader reader = new StreamReader( client.GetStream() );
         string requestLine = reader.ReadLine();
         // The header lines are read up to the blank line that ends them before the answer is
         // written.
         while ( reader.ReadLine() != "" )
         {
         }
         client.GetStream().Write( Encoding.ASCII.GetBytes( "HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n" ) );
         listener.Stop();
         return requestLine;
      } );
   }

   private static string Received( Task<string> request )
   {
      // The 10-second bound stops a test that sends nothing from hanging, and Result is read only
      // after Wait succeeds.
      Assert.True( request.Wait( TimeSpan.FromSeconds( 10 ) ), "no request reached the listener" );
      return request.Result;
   }

   /// <summary>
   /// The second case expects a value with no Empresa row to send 0 as the id.
   /// </summary>
   [Theory]
   [InlineData( "20123456789", "15" )]
   [InlineData( "999", "0" )]
   public void RunSendsGetWithEmpresaIdDateAndFECabId( string ruc, string empresaId )
   {
      Task<string> request = Listen( out int port );
      Assert.Equal( 0, aprocesogenerarsobresee.Main( new[] { "\\config:" + Settings( true, port ), ruc, "2026-12-13", "302" } ) );
      Assert.Equal( "GET /app/MAINGenerarSobresEE.aspx?" + empresaId + ",2026-12-13,302 HTTP/1.1", Received( request ) );
   }

   [Fact]
   public void RunWithoutTablesReturnsOne( )
   {
      Assert.Equal( 1, aprocesogenerarsobresee.Main( new[] { "\\config:" + Settings( false ), "20123456789", "2026-12-13", "302" } ) );
   }

   [Fact]
   public void GetParmOnItsOwnContextGivesTheValueOrEmpty( )
   {
      GeneXus.Configuration.Config.ConfigFileName = Settings( true );
      new prcgetparm().execute( "BASEURL", out string value );
      Assert.Equal( "/app/", value );
      Assert.Equal( "", new prcgetparm().executeUdp( "NOSUCHCODE" ) );
      // A submitted lookup that fails is written out, and this process goes on.
      TextWriter console = Console.Out;
      StringWriter output = new StringWriter();
      Console.SetOut( output );
      GeneXus.Configuration.Config.ConfigFileName = Settings( false );
      new prcgetparm().executeSubmit( "BASEURL", out value );
      // Console.Out is restored before the assertion, so a failed check does not leave the output
      // captured.
      bool written = SpinWait.SpinUntil( ( ) => output.ToString().Contains( "no such table" ), TimeSpan.FromSeconds( 10 ) );
      Console.SetOut( console );
      Assert.True( written );
   }

   [Fact]
   public void SubmitSendsGetOnTheCallersDatabase( )
   {
      Task<string> request = Listen( out int port );
      GeneXus.Configuration.Config.ConfigFileName = Settings( true, port );
      aprocesogenerarsobresee caller = new aprocesogenerarsobresee();
      // The caller was built on the database with the schema. The request is still expected after
      // the settings name a schema-less file, so the submit must run on the caller's database.
      GeneXus.Configuration.Config.ConfigFileName = Settings( false );
      caller.executeSubmit( 20123456789, "2026-12-13", 302 );
      Assert.Equal( "GET /app/MAINGenerarSobresEE.aspx?15,2026-12-13,302 HTTP/1.1", Received( request ) );
   }
}
