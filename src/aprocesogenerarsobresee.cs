/*
 * Resolves a company id from a RUC number, reads the BASEURL and HOST settings through prcgetparm,
 * and sends one HTTP GET to MAINGenerarSobresEE.aspx with the id, the date string and the FECabId
 * as a comma-separated query. Main and executeCmdLine turn command-line arguments into these three
 * inputs. execute runs the work on the calling thread, and executeSubmit queues it on the thread
 * pool. Each run calls initialize to build the cursor buffers and the HTTP client before
 * executePrivate, which ends with cleanup. aprocesogenerarsobresee__default supplies the single
 * SQL cursor and moves its parameter and columns in and out of those buffers.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Cryptography;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Data.NTier.ADO;
using GeneXus.Procedure;
using GeneXus.Reorg;
using GeneXus.Resources;
using GeneXus.Utils;
namespace GeneXus.Programs {
   public class aprocesogenerarsobresee : GXProcedure
   {
      public static int Main( string[] args )
      {
         try
         {
            ArrayList newArgs = new ArrayList();
            string arg;
            long aP0_EmpresaRUC;
            string aP1_FechaAltaStr;
            long aP2_FECabId;

            for ( int i = 0 ; i < args.Length ; i++ )
            {
               arg = args[i];
               // An argument starting with "\config:" selects the configuration file, with its
               // 8-character prefix cut off, and is left out of the positional arguments so the
               // others keep their order.
               if ( arg.StartsWith( "\\config:" ) )
               {
                  GeneXus.Configuration.Config.ConfigFileName = arg.Substring(8);
               }
               else
               {
                  newArgs.Add(arg);
               }
            }
            args = (String[]) newArgs.ToArray(typeof(String));
            aP1_FechaAltaStr = new String( ' ', 0);
            // Missing positional arguments fall back to 0 for the numbers and the empty string for
            // the date, so a run with no arguments looks up RUC 0.
            if ( args.Length > 0 )
            {
               aP0_EmpresaRUC = (long) (NumberUtil.Val( args[0], ".")) ;
            }
            else
            {
               aP0_EmpresaRUC = 0;
            }
            if ( args.Length > 1 )
            {
               aP1_FechaAltaStr = args[1] ;
            }
            else
            {
               aP1_FechaAltaStr = "" ;
            }
            if ( args.Length > 2 )
            {
               aP2_FECabId = (long) (NumberUtil.Val( args[2], ".")) ;
            }
            else
            {
               aP2_FECabId = 0;
            }
            new aprocesogenerarsobresee().execute(aP0_EmpresaRUC, aP1_FechaAltaStr, aP2_FECabId);
            return 0;
         }
         catch ( System.Exception e )
         {
            // Any failure is logged and printed, and the process returns 1 instead of 0.
            GeneXus.Utils.GXUtil.SaveToEventLog("Design", e);
            Console.WriteLine(e.ToString());
            return 1;
         }
      }

      /// <summary>
      /// Parses arguments like Main, without handling the config switch, and runs on this instance
      /// and its context.
      /// </summary>
      public void executeCmdLine( string[] args )
      {
         long aP0_EmpresaRUC;
         string aP1_FechaAltaStr;
         long aP2_FECabId;
         aP1_FechaAltaStr = new String( ' ', 0);
         if ( args.Length > 0 )
         {
            aP0_EmpresaRUC = (long) (NumberUtil.Val( args[0], ".")) ;
         }
         else
         {
            aP0_EmpresaRUC = 0;
         }
         if ( args.Length > 1 )
         {
            aP1_FechaAltaStr = args[1] ;
         }
         else
         {
            aP1_FechaAltaStr = "" ;
         }
         if ( args.Length > 2 )
         {
            aP2_FECabId = (long) (NumberUtil.Val( args[2], ".")) ;
         }
         else
         {
            aP2_FECabId = 0;
         }
         execute(aP0_EmpresaRUC, aP1_FechaAltaStr, aP2_FECabId);
      }

      /// <summary>
      /// Creates its own context, so IsMain is true and cleanup closes its connections.
      /// </summary>
      public aprocesogenerarsobresee( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      /// <summary>
      /// Shares the caller's context, so IsMain is false and cleanup leaves the caller's
      /// connections open.
      /// </summary>
      public aprocesogenerarsobresee( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( long aP0_EmpresaRUC ,
                           string aP1_FechaAltaStr ,
                           long aP2_FECabId )
      {
         this.AV22EmpresaRUC = aP0_EmpresaRUC;
         this.AV21FechaAltaStr = aP1_FechaAltaStr;
         this.AV13FECabId = aP2_FECabId;
         initialize();
         executePrivate();
      }

      /// <summary>
      /// Runs on a fresh instance whose context is seeded from this one, so the caller does not
      /// wait and exceptions only reach the log through executePrivateCatch.
      /// </summary>
      public void executeSubmit( long aP0_EmpresaRUC ,
                                 string aP1_FechaAltaStr ,
                                 long aP2_FECabId )
      {
         aprocesogenerarsobresee objaprocesogenerarsobresee;
         objaprocesogenerarsobresee = new aprocesogenerarsobresee();
         objaprocesogenerarsobresee.AV22EmpresaRUC = aP0_EmpresaRUC;
         objaprocesogenerarsobresee.AV21FechaAltaStr = aP1_FechaAltaStr;
         objaprocesogenerarsobresee.AV13FECabId = aP2_FECabId;
         objaprocesogenerarsobresee.context.SetSubmitInitialConfig(context);
         objaprocesogenerarsobresee.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback( executePrivateCatch ), objaprocesogenerarsobresee);
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((aprocesogenerarsobresee)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GeneXus.Utils.GXUtil.SaveToEventLog("Design", e);
            Console.WriteLine(e.ToString());
         }
      }

      void executePrivate( )
      {
         // The flag records whether the cursor returned any row for the RUC.
         AV25GXLvl1 = 0;
         /* Using cursor P003J2 */
         pr_default.execute(0, new Object[] {AV22EmpresaRUC});
         // Every matching row is read, and each one overwrites AV12EmpresaId, so when a RUC has
         // several companies the last row returned wins; the ORDER BY on the RUC alone leaves
         // which row that is unspecified.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A169EmpresaRUC = P003J2_A169EmpresaRUC[0];
            A1EmpresaId = P003J2_A1EmpresaId[0];
            AV25GXLvl1 = 1;
            AV12EmpresaId = A1EmpresaId;
            pr_default.readNext(0);
         }
         pr_default.close(0);
         // Without a match the id is forced to 0, because the field is not reset in initialize and
         // a second execute on the same instance would otherwise keep the previous id.
         if ( AV25GXLvl1 == 0 )
         {
            AV12EmpresaId = 0;
         }
         // Each setting comes back empty when its code is absent from Parametros, and it is copied
         // into the client as returned.
         GXt_char1 = "";
         new prcgetparm(context ).execute( "BASEURL", out  GXt_char1) ;
         AV19HTTPClient.BaseURL = GXt_char1;
         GXt_char1 = "";
         new prcgetparm(context ).execute( "HOST", out  GXt_char1) ;
         AV19HTTPClient.Host = GXt_char1;
         // The numbers are formatted with no decimals and trimmed, and the date string is appended
         // unchanged; for id 5, date string "abc" and FECabId 9 the query is "?5,abc,9".
         AV20Parameters = "?" + StringUtil.Trim( StringUtil.Str( AV12EmpresaId, 18, 0)) + "," + AV21FechaAltaStr + "," + StringUtil.Trim( StringUtil.Str( AV13FECabId, 15, 0));
         // The response is not read, so the procedure finishes the same way whatever the page
         // returns.
         AV19HTTPClient.Execute("GET", "MAINGenerarSobresEE.aspx" + AV20Parameters);
         cleanup();
      }

      public void cleanup( )
      {
         CloseOpenCursors();
         // Only an instance that created its own context closes its connections.
         if ( IsMain )
         {
            context.CloseConnections();
         }
         exitApplication();
      }

      protected void CloseOpenCursors( )
      {
      }

      /// <summary>
      /// Must run before executePrivate: it creates the single-element arrays that each fetched row
      /// is written into, the HTTP client, and the provider that binds cursor 0 to those arrays in
      /// column order.
      /// </summary>
      public override void initialize( )
      {
         P003J2_A169EmpresaRUC = new long[1] ;
         P003J2_A1EmpresaId = new long[1] ;
         AV19HTTPClient = new GeneXus.Http.Client.GxHttpClient( context);
         GXt_char1 = "";
         AV20Parameters = "";
         pr_default = new DataStoreProvider(context, new aprocesogenerarsobresee__default(),
            new Object[][] {
                new Object[] {
               P003J2_A169EmpresaRUC, P003J2_A1EmpresaId
               }
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private short AV25GXLvl1 ;
      private long AV22EmpresaRUC ;
      private long AV13FECabId ;
      private long A169EmpresaRUC ;
      private long A1EmpresaId ;
      private long AV12EmpresaId ;
      private string GXt_char1 ;
      private string AV21FechaAltaStr ;
      private string AV20Parameters ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private long[] P003J2_A169EmpresaRUC ;
      private long[] P003J2_A1EmpresaId ;
      private GeneXus.Http.Client.GxHttpClient AV19HTTPClient ;
   }

   public class aprocesogenerarsobresee__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         };
      }

      /// <summary>
      /// Static, so the cursor definition is built once on first use and shared by every instance.
      /// </summary>
      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP003J2;
            // The RUC is bound as a decimal with precision 12 and scale 0.
            prmP003J2 = new Object[] {
            new Object[] {"@AV22EmpresaRUC",SqlDbType.Decimal,12,0}
            };
            // The query reads without shared locks (NOLOCK) and keeps only rows whose RUC matches
            // exactly.
            def= new CursorDef[] {
                new CursorDef("P003J2", "SELECT [EmpresaRUC], [EmpresaId] FROM [Empresa] WITH (NOLOCK) WHERE [EmpresaRUC] = @AV22EmpresaRUC ORDER BY [EmpresaRUC] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP003J2,100,0,false,false )
             };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Columns 1 and 2 go into buffer slots 0 and 1, which are the RUC and id arrays
               // passed to the provider in initialize.
               case 0 :
                  ((long[]) buf[0])[0] = rslt.getLong(1);
                  ((long[]) buf[1])[0] = rslt.getLong(2);
                  return;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         switch ( cursor )
         {
               case 0 :
                  // The boxed parameter is unboxed as long, matching the RUC passed by
                  // executePrivate.
                  stmt.SetParameter(1, (long)parms[0]);
                  return;
         }
      }

      public aprocesogenerarsobresee__default()
        : base()
      {
      }
   }

}
