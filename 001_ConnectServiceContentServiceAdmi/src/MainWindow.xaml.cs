/*
 * Main admin window. Before InitializeComponent, the constructor enforces a single running
 * instance through a named mutex, starts the vdrive request manager, initializes the view model
 * with the EnabledDiscovery setting and records the configured vdrives file. On load it reads that
 * configuration, adds the local machine's vdrive to the admin list if missing, and lets the tab
 * view drive the Apply button. On closing it applies pending changes, saves the configuration when
 * a file is set and uninitializes the view model. F5 and the refresh button reload the tree under
 * a wait cursor.
 */
namespace Connect.Service.ContentService.Admin
{
   using System.ComponentModel;
   using System.IO;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Input;

   using Connectivity.Request.VDrive;
   using Connect.Service.ContentService.Admin.Commands;
   using Connect.Service.ContentService.Admin.Controls;
   using Connect.Service.ContentService.Admin.Utils;
   using ContentProviderViewModel;
   using ContentProviderViewModel.Currency;

   /// <summary>
   /// Interaction logic for MainWindow.xaml
   /// </summary>
   public partial class MainWindow : Window
   {
      System.Threading.Mutex mutex;
      /// <summary>
      /// Stays null when VDrivesCfgFile is unset; LoadContentProvidersCfg then receives null and
      /// nothing is saved on close.
      /// </summary>
      FileInfo m_vdrivesCfgFile;

      /// <summary>
      /// Initializes a new instance of the <see cref="MainWindow"/> class.
      /// </summary>
      public MainWindow()
      {
         // Runs first, so a second instance exits before starting the request manager or touching
         // the view model.
         this.RunOnceCheck();

         VDriveRequestManager.Start(null);
         var enableDiscoveryString = VDriveRequestManager.GetApplicationSetting("EnabledDiscovery");
         // Only the exact string "1" enables discovery; "true", an empty value or a missing
         // setting leave it off.
         var enabledDiscovery = (!string.IsNullOrEmpty(enableDiscoveryString) && enableDiscoveryString == "1");
         // Initialize runs here, before the Loaded handler and the commands use
         // ViewModel.Instance; ViewModel.Uninitialize in the closing handler pairs with it.
         ViewModel.Initialize(enabledDiscovery, false);

         var VDrivesCfgFile = VDriveRequestManager.GetApplicationSetting("VDrivesCfgFile");
         if (!string.IsNullOrEmpty(VDrivesCfgFile))
         {
            m_vdrivesCfgFile = new FileInfo(VDrivesCfgFile);
         }

         this.Loaded += this.MainWindow_Loaded;
         this.Closing += this.MainWindow_Closing;
         this.KeyDown += this.MainWindow_KeyDown;

         this.InitializeComponent();

         // Kept in a static so AssignWindowAsChild can reach it; if several MainWindows are built,
         // the last one wins.
         ApplicationWindow = this;
      }

      private void MainWindow_Loaded(object sender, RoutedEventArgs e)
      {
         ViewModel.Instance.LoadContentProvidersCfg(this.m_vdrivesCfgFile);

         if (!ViewModel.Instance.IsLocalMachineVDriveInAdminList())
         {
            ViewModel.Instance.AddLocalMachineVDriveToAdminList(false);
         }

         // Apply starts disabled; the tab view switches it later through EditFlagAction, which is
         // set to apply_state below.
         apply_btn.IsEnabled = false;

         this.VDriveTabsView.EditFlagAction = this.apply_state;

      }


      private static Window ApplicationWindow { get; set; }

      /// <summary>
      /// Owner makes the child stay above the main window and close together with it.
      /// </summary>
      internal static void AssignWindowAsChild(Window win)
      {
         win.Owner = ApplicationWindow;
      }

      private void RunOnceCheck() 
      {
         //mutex을 유일한 이름으로 생성하여 이미 시작된 프로세스인지 확인 한다.
         string mutexName = "VDriveAdminMutexToEnsureThatOnlyASingleInstanceIsRunning";
         try
         {
            // This succeeds only when another process already holds the named mutex. That instance
            // then exits with code 0 after the message. Any exception, including not found, leads
            // to creating the mutex, and the field keeps it referenced; an instance that started at
            // the same moment and created it first makes this one exit the same way.
            mutex = System.Threading.Mutex.OpenExisting(mutexName);
            System.Windows.MessageBox.Show(Resource.Admin_AlreadyRunning);

            System.Environment.Exit(0);
         }
         catch
         {
            bool createdNew;
            // The initiallyOwned argument is true, so the instance that creates the mutex also
            // owns it.
            mutex = new System.Threading.Mutex(true, mutexName, out createdNew);
            if (!createdNew)
            {
               System.Windows.MessageBox.Show(Resource.Admin_AlreadyRunning);
               System.Environment.Exit(0);
            }
         }
        
      }

      private void MainWindow_Closing(object sender, CancelEventArgs e)
      {
         // Pending edits are applied before the configuration is saved and before the view model
         // is uninitialized.
         this.VDriveTabsView.ApplyChanges(true);

         if (this.m_vdrivesCfgFile != null)
         {
            ViewModel.Instance.SaveContentProvidersCfg(this.m_vdrivesCfgFile);
         }
         ViewModel.Uninitialize();
      }

      private void MainWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
      {
         switch (e.Key)
         {
            case Key.F5:
               this.Refresh();
               break;
            // F1 does nothing in this handler; Window_KeyDown shows help.
            case Key.F1:
               break;
            default:
               break;
         }
      }

      private void Refresh()
      {
         using (var cursor = new OverrideCursor(Cursors.Wait))
         {
            MainTreeView.Refresh();
         }
      }

      private void remove_btn_Click(object sender, RoutedEventArgs e)
      {
         var ControlId = ContentProviderViewModel.ViewModel.Instance.ViewModelSelections.CurrentSelectedControlId;
         var selectedEntity = ContentProviderViewModel.ViewModel.Instance.ViewModelSelections.GetControlSelection(ControlId) as VDriveEntity;

         // Only a selected Folder is removed; with no selection or another entity type, the click
         // does nothing.
         if (selectedEntity != null && selectedEntity is ContentProviderViewModel.Currency.Folder)
         {
            var selectedfolder = selectedEntity as ContentProviderViewModel.Currency.Folder;
            var cmd = new RemoveFolder(selectedfolder);
            cmd.Execute(null);
         }
      }

      private void refresh_btn_Click(object sender, RoutedEventArgs e)
      {
         this.Refresh();
      }

      private void close_btn_Click(object sender, RoutedEventArgs e)
      {
         System.Windows.Application.Current.Shutdown();
      }

      public void apply_state(bool state)
      {
         this.apply_btn.IsEnabled = state;
      }

      private void apply_btn_Click(object sender, RoutedEventArgs e)
      {
         this.VDriveTabsView.ApplyChanges(false);
      }

      private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         // Caps the first column so the other two keep 220 pixels; at an ActualWidth of 1000 it
         // may grow to 780.
         var deltaWidth = this.ActualWidth - 220.0;  // The width taken by the two columns,
                                                     // tree-view and adjacent content, that we don't want containing our icon grid.
         this.MainContentGrid.ColumnDefinitions[0].MaxWidth = deltaWidth;
      }

      private void Window_KeyDown(object sender, KeyEventArgs e)
      {
         switch (e.Key)
         {
            case Key.F1:
               HelpDisplayUtil.ShowTopLevelHelp();
               break;
            default:
               break;
         }
      }
   }
}
