// Stands in for the GeneXus runtime, which no registry here serves: the context, the procedure base
// class and the settings file name, written from what src/ calls.
using System;
using System.Collections.Generic;
using System.IO;
using GeneXus.Data;
using GeneXus.Data.NTier.ADO;
namespace GeneXus.Application {
   public interface IGxContext
   {
      short Gx_err { get; set; }

      Dictionary<string, IGxDataStore> DataStores { get; }

      IGxDataStore GetDataStore( string name );

      void SetDefaultTheme( string theme );

      void SetSubmitInitialConfig( IGxContext context );

      void CloseConnections( );
   }

   public class GxContext : IGxContext
   {
      public short Gx_err { get; set; }

      public Dictionary<string, IGxDataStore> DataStores { get; } = new Dictionary<string, IGxDataStore>();

      public IGxDataStore GetDataStore( string name )
      {
         return DataStores[name];
      }

      public void SetDefaultTheme( string theme )
      {
         // A batch run has no pages to theme.
      }

      /// <summary>
      /// A submitted copy works on its caller's databases, through connections of its own.
      /// </summary>
      public void SetSubmitInitialConfig( IGxContext context )
      {
         foreach ( KeyValuePair<string, IGxDataStore> store in context.DataStores )
         {
            DataStores[store.Key] = new GxDataStore( store.Value.ConnectionString );
         }
      }

      public void CloseConnections( )
      {
         foreach ( IGxDataStore store in DataStores.Values )
         {
            store.Close();
         }
      }
   }
}

namespace GeneXus.Procedure {
   using GeneXus.Application;

   public abstract class GXProcedure
   {
      protected IGxContext context;
      protected bool IsMain;

      public abstract void initialize( );

      protected void exitApplication( )
      {
         // Nothing is left to release once cleanup has closed the connections.
      }
   }
}

namespace GeneXus.Configuration {
   public static class Config
   {
      public static string ConfigFileName = Path.Combine( AppContext.BaseDirectory, "appsettings.json" );
   }
}

namespace GeneXus.Cryptography {
}

namespace GeneXus.Reorg {
}

namespace GeneXus.Resources {
}
