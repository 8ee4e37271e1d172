namespace Connect.Service.ContentService.Admin.Controls
{
   using System;
   using System.Windows;
   using System.Windows.Controls;

   using Connectivity.Request.VDrive.Currency;
   using ContentProviderViewModel;
   using ContentProviderViewModel.Currency;

   /// <summary>
   /// The settings of the VDrive selected in the admin list (or of the selected folder's VDrive).
   /// Edits stay pending until ApplyChanges.
   /// </summary>
   public partial class VDriveTabsView : UserControl
   {
      public VDriveTabsView()
      {
         this.InitializeComponent();
         ViewModel.Instance.ViewModelSelections.SelectionChanged += this.ViewModelSelections_SelectionChanged;
      }

      /// <summary>
      /// Told true when an edit is made, false when the edits are applied or dropped.
      /// </summary>
      public Action<bool> EditFlagAction { get; set; }

      /// <summary>
      /// With pending edits: ask (Yes/No) whether to save them when ask is true, and drop them on
      /// No; else save them to the VDrive.
      /// </summary>
      public void ApplyChanges( bool ask )
      {
         if ( !m_pending )
         {
            return;
         }

         if ( ask && MessageBox.Show( Resource.ApplyQuestion, Resource.ApplyTitle, MessageBoxButton.YesNo ) != MessageBoxResult.Yes )
         {
            this.ShowConfiguration();
         }
         else
         {
            var config = new VDriveConfiguration
            {
               Name = this.NameBox.Text,
               ComputerName = m_config.ComputerName,
               NetworkLocation = m_config.NetworkLocation,
               Access = this.PublicRadio.IsChecked == true ? ExcutionAccess.Public : ExcutionAccess.Private,
               ImageStoreLocation = m_config.ImageStoreLocation
            };
            ViewModel.Instance.SetVDriveConfiguration( m_vdrive, config );
            m_config = ViewModel.Instance.GetVDriveConfiguration( m_vdrive, false );
         }

         m_pending = false;
         this.EditFlagAction( false );
      }

      private void ViewModelSelections_SelectionChanged( object sender, EventArgs e )
      {
         var selections = ViewModel.Instance.ViewModelSelections;
         var selection = selections.GetControlSelection( selections.CurrentSelectedControlId );
         var vdrive = selection is Folder ? ( (Folder)selection ).VDrive : selection as VDrive;
         if ( vdrive == m_vdrive )
         {
            return;
         }

         this.ApplyChanges( true );
         m_vdrive = null;
         this.Tabs.IsEnabled = false;
         if ( vdrive != null )
         {
            // An unanswered VDrive throws here; the application's handler then pings it.
            m_config = ViewModel.Instance.GetVDriveConfiguration( vdrive, false );
            m_vdrive = vdrive;
            this.ShowConfiguration();
            this.Tabs.IsEnabled = true;
         }
      }

      private void ShowConfiguration()
      {
         m_loading = true;
         this.NameBox.Text = m_config.Name;
         this.ComputerNameText.Text = m_config.ComputerName;
         this.NetworkLocationText.Text = m_config.NetworkLocation;
         this.PublicRadio.IsChecked = m_config.Access == ExcutionAccess.Public;
         this.PrivateRadio.IsChecked = m_config.Access == ExcutionAccess.Private;
         m_loading = false;
      }

      private void Setting_Changed( object sender, RoutedEventArgs e )
      {
         if ( m_loading || m_vdrive == null )
         {
            return;
         }
         m_pending = true;
         this.EditFlagAction( true );
      }

      private VDrive m_vdrive;
      private VDriveConfiguration m_config;
      private bool m_pending;
      private bool m_loading;
   }
}
