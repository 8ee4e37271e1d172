/*
 * Command that stops managing a folder of a vdrive after a Yes/No confirmation. Under a wait
 * cursor it finds the shared folder matching the Folder. It passes the shared folder's network
 * path to ViewModel.UnManage when the vdrive's configuration has public access, and its local path
 * otherwise. CanExecute always returns true.
 */
namespace Connect.Service.ContentService.Admin.Commands
{
   using System;
   using System.Windows.Input;
   using Connect.Service.ContentService.Admin.Utils;
   using Connectivity.Request.VDrive.Currency;
   using ContentProviderViewModel;
   using ContentProviderViewModel.Currency;

   public class RemoveFolder : ICommand
   {
      public RemoveFolder( Folder folder )
      {
         m_folder = folder;
      }

      public bool CanExecute( object parameter )
      {
         return true;
      }

      public void Execute( object parameter )
      {
         if ( m_folder != null )
         {
            var result = System.Windows.MessageBox.Show( Resource.RemoveMgdLocationMsg, Resource.RemoveMgdLocationTitle, System.Windows.MessageBoxButton.YesNo );
            // Answering No returns without touching the view model.
            if ( result == System.Windows.MessageBoxResult.Yes )
            {
               using (var cursor = new OverrideCursor(Cursors.Wait))
               {
                    var sharedFolder = ViewModel.Instance.FindSharedFolder(m_folder, m_folder.VDrive);
                    if(ViewModel.Instance.GetVDriveConfiguration(m_folder.VDrive,false).Access == ExcutionAccess.Public)
                        ViewModel.Instance.UnManage(sharedFolder.NetworkPath, m_folder.VDrive);
                    else
                        ViewModel.Instance.UnManage(sharedFolder.LocalPath, m_folder.VDrive);
               }
            }
         }
      }

      public event System.EventHandler CanExecuteChanged;

      private Folder m_folder;
   }
}
