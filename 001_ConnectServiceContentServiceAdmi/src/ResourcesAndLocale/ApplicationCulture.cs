namespace Connect.Shared.ResourcesAndLocale
{
   using System.Globalization;
   using System.Threading;

   /// <summary>
   /// The culture the tool shows its texts in.
   /// </summary>
   public static class ApplicationCulture
   {
      /// <summary>
      /// A culture name such as en-US; null or empty keeps the culture of the machine.
      /// </summary>
      public static string CurrentUICulture { get; set; }

      /// <summary>
      /// Makes CurrentUICulture the UI culture of this thread and of the threads started after.
      /// </summary>
      public static void SetThreadCulture()
      {
         if ( string.IsNullOrEmpty( CurrentUICulture ) )
         {
            return;
         }
         var culture = new CultureInfo( CurrentUICulture );
         Thread.CurrentThread.CurrentUICulture = culture;
         CultureInfo.DefaultThreadCurrentUICulture = culture;
      }
   }
}
