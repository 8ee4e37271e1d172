/*
 * Sets the UI culture from the InstallLocalization app setting and handles exceptions the
 * dispatcher does not catch. A VDriveCommunicationException, thrown directly or as the immediate
 * inner exception, means a remote host failed: its entry in the view model's admin list is looked
 * up by host name and pinged. Any other exception is shown in a message box with its whole chain
 * of messages. Either way the exception is marked handled.
 */
namespace Connect.Service.ContentService.Admin
{
   using System;
   using System.Configuration;
   using System.Windows;
   using System.Windows.Threading;

   using Connect.Shared.ResourcesAndLocale;

   /// <summary>
   /// Interaction logic for App.xaml
   /// </summary>
   public partial class App : Application
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="App"/> class.
      /// </summary>
      public App()
      {
         this.DispatcherUnhandledException
            += new DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);

         // Set the application culture
         ApplicationCulture.CurrentUICulture = ConfigurationManager.AppSettings["InstallLocalization"];
         ApplicationCulture.SetThreadCulture();
      }

      private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
      {
         var addRemoteVdEx = e.Exception as Connectivity.Request.VDrive.Util.VDriveCommunicationException;
         if (addRemoteVdEx == null)
         {
            // Only one level of nesting is checked, so a communication exception wrapped twice
            // goes to ShowException instead.
            addRemoteVdEx = e.Exception.InnerException as Connectivity.Request.VDrive.Util.VDriveCommunicationException;
         }
         if (addRemoteVdEx != null)
         {
            // This exception is throw when adding a remote vdrive whoes vdrive service is not running
            var failedVd = ContentProviderViewModel.ViewModel.Instance.GetVDriveInAdminList(addRemoteVdEx.HostName);
            ContentProviderViewModel.ViewModel.Instance.PingVDriveInAdminList(failedVd);
         }
         else
         {
            this.ShowException(e.Exception);
         }
         // Marking it handled stops WPF from ending the process, so the admin tool keeps running
         // after either branch.
         e.Handled = true;
      }

      private void ShowException(Exception e)
      {
         if (e == null)
         {
            return;
         }
         Exception lastInner = e;
         var errorText = string.Empty;
         // Walks from the outer exception to the innermost, adding each message and a blank line;
         // an exception with one inner exception yields "outer", blank line, "inner", blank line.
         while (lastInner != null)
         {
            errorText += lastInner.Message + Environment.NewLine + Environment.NewLine;
            lastInner = lastInner.InnerException;
         }
         MessageBox.Show(errorText, Resource.ApplicationExceptionTitle);
      }
   }
}
