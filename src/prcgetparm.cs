/*
 * Looks up one value in the Parametros table by its code and hands it back, or the empty string
 * when no row matches. execute returns the value through an out parameter, executeUdp returns it
 * as the method result, and executeSubmit runs the lookup on the thread pool. Each entry point
 * resets the result, calls initialize to build the buffers and the data store provider, and then
 * calls executePrivate, which reads at most one row and ends with cleanup. prcgetparm__default
 * holds the one SQL cursor and copies the code in and the two columns out.
 */
using System;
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
   public class prcgetparm : GXProcedure
   {
      /// <summary>
      /// Creates its own context and sets IsMain, so cleanup closes its connections.
      /// </summary>
      public prcgetparm( )
      {
         context = new GxContext( ) ;
         DataStoreUtil.LoadDataStores( context);
         dsDefault = context.GetDataStore("Default");
         IsMain = true;
         context.SetDefaultTheme("Classic");
      }

      /// <summary>
      /// Takes a caller's context, as aprocesogenerarsobresee does; cleanup then leaves its
      /// connections open.
      /// </summary>
      public prcgetparm( IGxContext context )
      {
         this.context = context;
         IsMain = false;
         dsDefault = context.GetDataStore("Default");
      }

      public void release( )
      {
      }

      public void execute( string aP0_parametroCode ,
                           out string aP1_ParametroValor )
      {
         this.AV8parametroCode = aP0_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         // The out value is copied only after executePrivate and its cleanup have returned.
         aP1_ParametroValor=this.AV9ParametroValor;
      }

      /// <summary>
      /// Runs the same lookup as execute but gives the value as the return result, so it can be
      /// used inside an expression.
      /// </summary>
      public string executeUdp( string aP0_parametroCode )
      {
         this.AV8parametroCode = aP0_parametroCode;
         this.AV9ParametroValor = "" ;
         initialize();
         executePrivate();
         return AV9ParametroValor ;
      }

      /// <summary>
      /// The lookup runs later on the thread pool. The out value is read from the queued object
      /// right away: the empty string it was reset to, unless its lookup has already run.
      /// </summary>
      public void executeSubmit( string aP0_parametroCode ,
                                 out string aP1_ParametroValor )
      {
         prcgetparm objprcgetparm;
         objprcgetparm = new prcgetparm();
         objprcgetparm.AV8parametroCode = aP0_parametroCode;
         objprcgetparm.AV9ParametroValor = "" ;
         objprcgetparm.context.SetSubmitInitialConfig(context);
         objprcgetparm.initialize();
         System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback( executePrivateCatch ), objprcgetparm);
         aP1_ParametroValor=objprcgetparm.AV9ParametroValor;
      }

      private void executePrivateCatch( Object stateInfo )
      {
         try
         {
            ((prcgetparm)stateInfo).executePrivate();
         }
         catch ( Exception e )
         {
            GeneXus.Utils.GXUtil.SaveToEventLog("Design", e);
            // The exception is logged and written to the console. It is not rethrown: on the pool
            // thread no caller catches it, and it would end the process.
            Console.WriteLine(e.ToString());
         }
      }

      void executePrivate( )
      {
         AV12GXLvl1 = 0;
         /* Using cursor P000G2 */
         pr_default.execute(0, new Object[] {AV8parametroCode});
         // Only the first row is used: the loop copies it and breaks. With duplicate codes, the
         // row chosen is the first one the database returns, and ordering by the code itself does
         // not decide which that is.
         while ( (pr_default.getStatus(0) != 101) )
         {
            A162ParametroCode = P000G2_A162ParametroCode[0];
            A163ParametroValor = P000G2_A163ParametroValor[0];
            AV12GXLvl1 = 1;
            AV9ParametroValor = A163ParametroValor;
            /* Exiting from a For First loop. */
            break;
         }
         pr_default.close(0);
         // A miss leaves the result empty, so callers cannot tell a missing code from one stored
         // with an empty value.
         if ( AV12GXLvl1 == 0 )
         {
            AV9ParametroValor = "";
         }
         cleanup();
      }

      public void cleanup( )
      {
         CloseOpenCursors();
         // Connections are closed only when this instance created its own context.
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
      /// Must run before executePrivate: the one-element arrays receive the fetched row, and the
      /// provider binds them to cursor 0 in column order.
      /// </summary>
      public override void initialize( )
      {
         P000G2_A162ParametroCode = new string[] {""} ;
         P000G2_A163ParametroValor = new string[] {""} ;
         A162ParametroCode = "";
         A163ParametroValor = "";
         pr_default = new DataStoreProvider(context, new prcgetparm__default(),
            new Object[][] {
                new Object[] {
               P000G2_A162ParametroCode, P000G2_A163ParametroValor
               }
            }
         );
         /* GeneXus formulas. */
         context.Gx_err = 0;
      }

      private short AV12GXLvl1 ;
      private string AV8parametroCode ;
      private string AV9ParametroValor ;
      private string A162ParametroCode ;
      private string A163ParametroValor ;
      private IGxDataStore dsDefault ;
      private IDataStoreProvider pr_default ;
      private string[] P000G2_A162ParametroCode ;
      private string[] P000G2_A163ParametroValor ;
   }

   public class prcgetparm__default : DataStoreHelperBase, IDataStoreHelper
   {
      public ICursor[] getCursors( )
      {
         cursorDefinitions();
         return new Cursor[] {
          new ForEachCursor(def[0])
         };
      }

      /// <summary>
      /// Static, so the definition is built once on first use and shared by all instances.
      /// </summary>
      private static CursorDef[] def;
      private void cursorDefinitions( )
      {
         if ( def == null )
         {
            Object[] prmP000G2;
            // The code is bound as a VarChar of length 40.
            prmP000G2 = new Object[] {
            new Object[] {"@AV8parametroCode",SqlDbType.VarChar,40,0}
            };
            def= new CursorDef[] {
                new CursorDef("P000G2", "SELECT [ParametroCode], [ParametroValor] FROM [Parametros] WITH (NOLOCK) WHERE [ParametroCode] = @AV8parametroCode ORDER BY [ParametroCode] ",false, GxErrorMask.GX_NOMASK | GxErrorMask.GX_MASKLOOPLOCK, false, this,prmP000G2,1,0,false,true )
             };
         }
      }

      public void getResults( int cursor ,
                              IFieldGetter rslt ,
                              Object[] buf )
      {
         switch ( cursor )
         {
               // Columns 1 and 2 fill the code and value buffers in that order.
               case 0 :
                  ((string[]) buf[0])[0] = rslt.getVarchar(1);
                  ((string[]) buf[1])[0] = rslt.getVarchar(2);
                  return;
         }
      }

      public void setParameters( int cursor ,
                                 IFieldSetter stmt ,
                                 Object[] parms )
      {
         switch ( cursor )
         {
               // Binds the code string as the query's only parameter.
               case 0 :
                  stmt.SetParameter(1, (string)parms[0]);
                  return;
         }
      }

      public prcgetparm__default()
        : base()
      {
      }
   }

}
