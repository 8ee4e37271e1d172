namespace Connect.Service.ContentService.Admin.Controls
{
   using System;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Threading;

   using Connect.Service.ContentService.Admin.Commands;
   using Connectivity.Request.VDrive.Currency;
   using ContentProviderViewModel;
   using ContentProviderViewModel.Currency;

   /// <summary>
   /// The admin list's VDrives, each with its watched folders. The selected item is the admin
   /// list's selection in ViewModelSelections.
   /// </summary>
   public partial class VDriveTreeView : UserControl
   {
      public VDriveTreeView()
      {
         this.InitializeComponent();
         this.AdminTree.ItemsSource = ViewModel.Instance.AdminList;

         // Once the window has loaded the admin list, the VDrives are pinged and their folders read.
         this.Loaded += ( sender, e ) => this.Dispatcher.BeginInvoke( new Action( this.Refresh ), DispatcherPriority.Background );
      }

      /// <summary>
      /// Pings every VDrive and reloads the folders of those that answer.
      /// </summary>
      public void Refresh()
      {
         ViewModel.Instance.Refresh();
      }

      private void AdminTree_SelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e )
      {
         ViewModel.Instance.ViewModelSelections.SetControlSelection( ViewModelSelections.AdminListControlId, e.NewValue );
      }

      private void WatchFolder_Click( object sender, RoutedEventArgs e )
      {
         var vdrive = ( (FrameworkElement)sender ).DataContext as VDrive;
         new ManageFolder( vdrive, Window.GetWindow( this ) ).Execute( null );
      }

      private void RemoveFolder_Click( object sender, RoutedEventArgs e )
      {
         var folder = ( (FrameworkElement)sender ).DataContext as Folder;
         new RemoveFolder( folder ).Execute( null );
      }
   }
}
