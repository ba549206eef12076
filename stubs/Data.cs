// Stands in for the GeneXus runtime, which no registry here serves: the data stores and the cursor
// layer, written from what src/ calls. The cursors' SQL Server statements run on SQLite.
using System;
using System.IO;
using System.Text.Json;
using GeneXus.Application;
using GeneXus.Data;
using GeneXus.Data.NTier.ADO;
using Microsoft.Data.Sqlite;
namespace GeneXus.Data {
   public interface IGxDataStore
   {
      string ConnectionString { get; }

      SqliteConnection Connection { get; }

      void Close( );
   }

   public static class GxErrorMask
   {
      public const int GX_NOMASK = 0;
      public const int GX_MASKLOOPLOCK = 1;
   }
}

namespace GeneXus.Data.NTier.ADO {
   public class GxDataStore : IGxDataStore
   {
      private SqliteConnection connection;

      public GxDataStore( string connectionString )
      {
         ConnectionString = connectionString;
      }

      public string ConnectionString { get; }

      /// <summary>
      /// Opened at its first use.
      /// </summary>
      public SqliteConnection Connection
      {
         get
         {
            if ( connection == null )
            {
               connection = new SqliteConnection( ConnectionString );
               connection.Open();
            }
            return connection;
         }
      }

      public void Close( )
      {
         connection?.Dispose();
         connection = null;
      }
   }
}

namespace GeneXus.Data.NTier {
   /// <summary>
   /// Reads the settings file, { "DataStores": { "Default": "Data Source=FILE" } }, into the context.
   /// </summary>
   public static class DataStoreUtil
   {
      public static void LoadDataStores( IGxContext context )
      {
         using JsonDocument settings = JsonDocument.Parse( File.ReadAllText( GeneXus.Configuration.Config.ConfigFileName ) );
         foreach ( JsonProperty store in settings.RootElement.GetProperty( "DataStores" ).EnumerateObject() )
         {
            context.DataStores[store.Name] = new GxDataStore( store.Value.GetString() );
         }
      }
   }

   public interface IFieldSetter
   {
      void SetParameter( int position, Object value );
   }

   public interface IFieldGetter
   {
      long getLong( int column );

      string getVarchar( int column );
   }

   public interface IDataStoreHelper
   {
      ICursor[] getCursors( );

      void getResults( int cursor, IFieldGetter rslt, Object[] buf );

      void setParameters( int cursor, IFieldSetter stmt, Object[] parms );
   }

   public class DataStoreHelperBase
   {
   }

   public class CursorDef
   {
      public CursorDef( string name, string stmt, bool generated, int errMask, bool hold, IDataStoreHelper parent, Object[] parmDefs, int blockSize, int timeout, bool cached, bool forFirst )
      {
         Stmt = stmt;
         ParmDefs = parmDefs;
      }

      public string Stmt { get; }

      /// <summary>
      /// One { name, type, length, decimals } entry a parameter, in the order of their positions.
      /// </summary>
      public Object[] ParmDefs { get; }
   }

   public interface ICursor
   {
   }

   /// <summary>
   /// One statement's command and reader, bound and read by position.
   /// </summary>
   public class Cursor : ICursor, IFieldSetter, IFieldGetter
   {
      public Cursor( CursorDef def )
      {
         Def = def;
      }

      public CursorDef Def { get; }

      public SqliteCommand Command;
      public SqliteDataReader Reader;
      public int Status;

      public void SetParameter( int position, Object value )
      {
         Command.Parameters.AddWithValue( (string) ((Object[]) Def.ParmDefs[position - 1])[0], value );
      }

      public long getLong( int column )
      {
         return Reader.GetInt64( column - 1 );
      }

      public string getVarchar( int column )
      {
         return Reader.GetString( column - 1 );
      }
   }

   public class ForEachCursor : Cursor
   {
      public ForEachCursor( CursorDef def ) : base( def )
      {
      }
   }

   public interface IDataStoreProvider
   {
      void execute( int cursor, Object[] parms );

      int getStatus( int cursor );

      void readNext( int cursor );

      void close( int cursor );
   }

   /// <summary>
   /// Runs a helper's cursors on the context's Default data store and fills their row buffers.
   /// </summary>
   public class DataStoreProvider : IDataStoreProvider
   {
      private IGxDataStore dataStore;
      private IDataStoreHelper helper;
      private Cursor[] cursors;
      private Object[][] buffers;

      public DataStoreProvider( IGxContext context, IDataStoreHelper helper, Object[][] buffers )
      {
         dataStore = context.GetDataStore( "Default" );
         this.helper = helper;
         cursors = Array.ConvertAll( helper.getCursors(), cursor => (Cursor) cursor );
         this.buffers = buffers;
      }

      public void execute( int cursor, Object[] parms )
      {
         Cursor current = cursors[cursor];
         current.Command = dataStore.Connection.CreateCommand();
         // SQLite does not parse SQL Server's table hint.
         current.Command.CommandText = current.Def.Stmt.Replace( " WITH (NOLOCK)", "" );
         helper.setParameters( cursor, current, parms );
         current.Reader = current.Command.ExecuteReader();
         readNext( cursor );
      }

      /// <summary>
      /// Status 101 tells that no row is left.
      /// </summary>
      public int getStatus( int cursor )
      {
         return cursors[cursor].Status;
      }

      public void readNext( int cursor )
      {
         Cursor current = cursors[cursor];
         current.Status = current.Reader.Read() ? 0 : 101;
         if ( current.Status == 0 )
         {
            helper.getResults( cursor, current, buffers[cursor] );
         }
      }

      public void close( int cursor )
      {
         cursors[cursor].Reader?.Dispose();
         cursors[cursor].Command?.Dispose();
      }
   }
}
