namespace Connect.Service.ContentService.Admin.Utils
{
   using System;
   using System.Diagnostics;
   using System.IO;

   /// <summary>
   /// Opens the help page of a topic: Help\TOPIC.html beside the program, with the shell.
   /// </summary>
   public static class HelpDisplayUtil
   {
      private const string TopLevelHelpTopic = "CONTENTSERVICE_ADMIN";

      /// <summary>
      /// Shows the help page of the topic it is given.
      /// </summary>
      public static Action<string> HelpDisplay
      {
         get { return ShowHelp; }
      }

      public static void ShowTopLevelHelp()
      {
         ShowHelp( TopLevelHelpTopic );
      }

      private static void ShowHelp( string helpTopic )
      {
         var page = Path.Combine( AppContext.BaseDirectory, "Help", helpTopic + ".html" );
         Process.Start( new ProcessStartInfo( page ) { UseShellExecute = true } );
      }
   }
}
