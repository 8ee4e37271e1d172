/*
 * Command that lets the user pick a folder for one vdrive and passes it to the view model to
 * manage. Execute opens a FolderBrowser owned by and centred on the parent window. The browser is
 * told whether the vdrive's configuration has public access, is given a help topic, and is barred
 * from the active vdrive's image store location. When the dialog returns true with a selection,
 * ViewModel.Manage is called under a wait cursor with empty strings as its two middle arguments.
 * CanExecute always returns true and CanExecuteChanged is never raised here, so the command stays
 * enabled.
 */
namespace Connect.Service.ContentService.Admin.Commands
{
   using System;
   using System.Windows;
   using System.Windows.Input;
   using Connectivity.Request.VDrive.Currency;
   using ContentProviderViewModel;
   using ContentProviderViewModel.Windows;
   using Connect.Service.ContentService.Admin.Utils;

   public class ManageFolder : ICommand
   {
      public ManageFolder( VDrive vdrive, Window parent )
      {
         m_vdrive = vdrive;
         m_parent = parent;
      }

      public bool CanExecute( object parameter )
      {
         return true;
      }

      public void Execute( object parameter )
      {
         if ( m_vdrive != null )
         {
            var vdriveConfig = ViewModel.Instance.GetVDriveConfiguration( m_vdrive, false );

            var helpDisplay = Connect.Service.ContentService.Admin.Utils.HelpDisplayUtil.HelpDisplay;
            var helpTopic = "CONTENTSERVICE_SELECTWATCHED";

            string selectedFolder = string.Empty;

            var folderBrowser = new FolderBrowser( vdriveConfig.Access == ExcutionAccess.Public, helpDisplay, helpTopic );
            folderBrowser.Owner = m_parent;
            folderBrowser.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var imageStoreLocation = string.Empty;
            // The ref string starts empty and reaches AddPathToDeny only when the call returns
            // true.
            if (ViewModel.Instance.GetActiveVDriveImageStoreLocation(ref imageStoreLocation))
            {
                folderBrowser.AddPathToDeny(imageStoreLocation);
            }

            var result = folderBrowser.ShowDialog();  
            // ShowDialog returns a nullable bool; GetValueOrDefault gives false for null, so only
            // an explicit true keeps the selection.
            if ( result.GetValueOrDefault() && result.HasValue)
            {
               //show treeview for the user to select watched folder
               selectedFolder = folderBrowser.SelectedFolder;
            }

            // When no folder was chosen, the wait cursor is set and restored with no call in
            // between.
            using (var cursor = new OverrideCursor(Cursors.Wait))
            {
                if (!string.IsNullOrEmpty(selectedFolder))
                {
                    ViewModel.Instance.Manage(selectedFolder, string.Empty, string.Empty, m_vdrive);
                }
            }
         }
      }


      public event System.EventHandler CanExecuteChanged;

      private VDrive m_vdrive;
      private Window m_parent;
   }
}
