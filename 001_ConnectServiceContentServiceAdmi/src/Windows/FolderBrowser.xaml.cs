namespace ContentProviderViewModel.Windows
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Windows;
   using System.Windows.Controls;

   /// <summary>
   /// Lets the user pick a folder of this machine's ready drives (fixed drives only for a public
   /// VDrive). Denied folders, and the folders below them, can't be picked.
   /// </summary>
   public partial class FolderBrowser : Window
   {
      public FolderBrowser( bool isPublic, Action<string> helpDisplay, string helpTopic )
      {
         m_isPublic = isPublic;
         m_helpDisplay = helpDisplay;
         m_helpTopic = helpTopic;

         this.InitializeComponent();

         // The drives are listed once the caller has added the denied paths.
         this.Loaded += this.FolderBrowser_Loaded;
      }

      /// <summary>
      /// The folder picked with OK; empty until then.
      /// </summary>
      public string SelectedFolder { get; private set; } = string.Empty;

      public void AddPathToDeny( string path )
      {
         m_deniedPaths.Add( Path.TrimEndingDirectorySeparator( Path.GetFullPath( path ) ) );
      }

      private void FolderBrowser_Loaded( object sender, RoutedEventArgs e )
      {
         foreach ( var drive in DriveInfo.GetDrives() )
         {
            if ( drive.IsReady && ( !m_isPublic || drive.DriveType == DriveType.Fixed ) )
            {
               this.FolderTree.Items.Add( this.CreateItem( drive.RootDirectory ) );
            }
         }
      }

      /// <summary>
      /// An item whose subfolders are listed when it is first expanded; a denied folder is
      /// disabled, and so are the items below it.
      /// </summary>
      private TreeViewItem CreateItem( DirectoryInfo folder )
      {
         var item = new TreeViewItem { Header = folder.Name, Tag = folder.FullName };
         item.IsEnabled = !this.IsDenied( folder.FullName );
         item.Items.Add( LoadingMarker );
         item.Expanded += this.Item_Expanded;
         return item;
      }

      private void Item_Expanded( object sender, RoutedEventArgs e )
      {
         var item = (TreeViewItem)sender;
         if ( item.Items.Count != 1 || item.Items[0] != LoadingMarker )
         {
            return;
         }
         item.Items.Clear();
         var options = new EnumerationOptions { IgnoreInaccessible = true };
         foreach ( var subfolder in new DirectoryInfo( (string)item.Tag ).EnumerateDirectories( "*", options ) )
         {
            item.Items.Add( this.CreateItem( subfolder ) );
         }
      }

      private bool IsDenied( string path )
      {
         path = Path.TrimEndingDirectorySeparator( path );
         foreach ( var denied in m_deniedPaths )
         {
            if ( string.Equals( path, denied, StringComparison.OrdinalIgnoreCase )
               || path.StartsWith( Path.EndsInDirectorySeparator( denied ) ? denied : denied + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase ) )
            {
               return true;
            }
         }
         return false;
      }

      private void FolderTree_SelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e )
      {
         this.ok_btn.IsEnabled = e.NewValue is TreeViewItem;
      }

      private void ok_btn_Click( object sender, RoutedEventArgs e )
      {
         this.SelectedFolder = (string)( (TreeViewItem)this.FolderTree.SelectedItem ).Tag;
         this.DialogResult = true;
      }

      private void help_btn_Click( object sender, RoutedEventArgs e )
      {
         m_helpDisplay( m_helpTopic );
      }

      private static readonly object LoadingMarker = new object();

      private bool m_isPublic;
      private Action<string> m_helpDisplay;
      private string m_helpTopic;
      private List<string> m_deniedPaths = new List<string>();
   }
}
