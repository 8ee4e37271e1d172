/*
 * Drives the ViewModel singleton in the order the main window uses it: load the host list from a
 * cfg file, add this machine's VDrive to the admin list, then manage, find and unmanage folders,
 * read and change configuration, ping hosts and save the list. The constructor starts
 * VDriveRequestManager and initializes the view model, and Dispose uninitializes it. Only this
 * machine answers, so another host name serves as a VDrive that is offline. The VDrive collection
 * keeps these tests from running alongside the request manager tests on the same service.
 */
using System;
using System.IO;
using System.Linq;
using Connectivity.Request.VDrive;
using Connectivity.Request.VDrive.Currency;
using Connectivity.Request.VDrive.Util;
using ContentProviderViewModel;
using ContentProviderViewModel.Currency;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// ViewModel in the order that MainWindow uses it, against the VDrive service stand-in.
    /// </summary>
    [Collection("VDrive")]
    public class ViewModelTests : IDisposable
    {
        private readonly string m_host = Environment.MachineName;
        private readonly string m_folder = Directory.CreateTempSubdirectory("vm").FullName;

        public ViewModelTests()
        {
            VDriveRequestManager.Start(null);
            ViewModel.Initialize(false, false);
        }

        public void Dispose()
        {
            ViewModel.Uninitialize();
        }

        /// <summary>
        /// Read through Instance on each use instead of cached, since one test calls Initialize
        /// again.
        /// </summary>
        private static ViewModel Model { get { return ViewModel.Instance; } }

        private VDrive StartWithLocalVDrive()
        {
            // The order is load, then add the local machine, then look it up by this machine's
            // name.
            Model.LoadContentProvidersCfg(null);
            Model.AddLocalMachineVDriveToAdminList(false);
            return Model.GetVDriveInAdminList(m_host);
        }

        [Fact]
        public void CfgFileLoadsAndSavesTheHostNames()
        {
            FileInfo cfg = new FileInfo(Path.Combine(m_folder, "VDrives.cfg"));
            // One host name per line; the saved file is expected to hold the same lines in the
            // same order.
            File.WriteAllLines(cfg.FullName, new[] { m_host, "other-host" });

            Model.LoadContentProvidersCfg(cfg);
            Assert.True(Model.IsLocalMachineVDriveInAdminList());
            Assert.NotNull(Model.GetVDriveInAdminList("other-host"));

            // The file is deleted, so the later read sees only what Save wrote.
            File.Delete(cfg.FullName);
            Model.SaveContentProvidersCfg(cfg);
            Assert.Equal(new[] { m_host, "other-host" }, File.ReadAllLines(cfg.FullName));

            // After a new Initialize, a cfg file that does not exist is expected to leave the
            // admin list empty instead of throwing.
            ViewModel.Initialize(false, false);
            Model.LoadContentProvidersCfg(new FileInfo(Path.Combine(m_folder, "missing.cfg")));
            Assert.Empty(Model.AdminList);
            Assert.False(Model.IsLocalMachineVDriveInAdminList());
            // Adding with true is expected to make the local VDrive the selection of the control
            // that is current.
            Model.AddLocalMachineVDriveToAdminList(true);
            Assert.True(Model.IsLocalMachineVDriveInAdminList());
            Assert.Same(Model.GetVDriveInAdminList(m_host), Model.ViewModelSelections.GetControlSelection(Model.ViewModelSelections.CurrentSelectedControlId));
        }

        [Fact]
        public void ManagedFolderIsShownFoundAndRemovedByThePathRemoveFolderPicks()
        {
            VDrive local = StartWithLocalVDrive();
            Model.Manage(m_folder, string.Empty, string.Empty, local);
            // The managed folder is expected in the local VDrive's folders under its local path.
            Folder folder = local.Folders.OfType<Folder>().Single(f => f.LocalPath == m_folder);

            SharedFolder shared = Model.FindSharedFolder(folder, folder.VDrive);
            Assert.Equal(m_folder, shared.LocalPath);
            Assert.Equal(@"\\" + m_host + @"\" + Path.GetFileName(m_folder), shared.NetworkPath);

            // UnManage gets the network path when the VDrive's access is public and the local path
            // otherwise; the service matches either form.
            string path = Model.GetVDriveConfiguration(folder.VDrive, false).Access == ExcutionAccess.Public ? shared.NetworkPath : shared.LocalPath;
            Model.UnManage(path, folder.VDrive);
            Assert.DoesNotContain(local.Folders.OfType<Folder>(), f => f.LocalPath == m_folder);
            // Once the folder is unmanaged, FindSharedFolder is expected to return null instead of
            // throwing.
            Assert.Null(Model.FindSharedFolder(folder, local));
        }

        [Fact]
        public void ImageStoreLocationIsTheLocalVDrives()
        {
            string location = null;
            // Before any VDrive is in the list, no image store is found and the call returns
            // false.
            Assert.False(Model.GetActiveVDriveImageStoreLocation(ref location));
            VDrive local = StartWithLocalVDrive();
            Assert.True(Model.GetActiveVDriveImageStoreLocation(ref location));
            // The service on this machine keeps its image store under the temp folder and creates
            // it, so the directory exists.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "VDriveImageStore"), location);
            Assert.True(Directory.Exists(location));
        }

        [Fact]
        public void UnansweredHostIsPingedOfflineAndRefreshKeepsTheLocalOne()
        {
            File.WriteAllLines(Path.Combine(m_folder, "two.cfg"), new[] { "other-host" });
            Model.LoadContentProvidersCfg(new FileInfo(Path.Combine(m_folder, "two.cfg")));
            VDrive local = StartWithLocalVDrive();
            VDrive other = Model.GetVDriveInAdminList("other-host");
            // Set online by hand, so the ping below has a state to change.
            other.IsOnline = true;

            // Asking a host with no service throws, and the host name in the exception finds the
            // VDrive to ping.
            VDriveCommunicationException ex = Assert.Throws<VDriveCommunicationException>(() => Model.GetVDriveConfiguration(other, false));
            Model.PingVDriveInAdminList(Model.GetVDriveInAdminList(ex.HostName));
            Assert.False(other.IsOnline);
            // Null is passed as it stands; the test only expects the call not to throw.
            Model.PingVDriveInAdminList(null);

            // Managed directly through the request manager, so only Refresh can bring the folder
            // into the local VDrive.
            VDriveRequestManager.Manage(m_host, m_folder, null, null);
            try
            {
                Model.Refresh();
                Assert.True(local.IsOnline);
                Assert.Contains(local.Folders.OfType<Folder>(), f => f.LocalPath == m_folder);
                Assert.False(other.IsOnline);
            }
            finally
            {
                // The service keeps its shares for the whole process, so the share is removed even
                // when an assert fails.
                VDriveRequestManager.UnManage(m_host, m_folder);
            }
        }

        [Fact]
        public void SetConfigurationChangesNameAndAccess()
        {
            VDrive local = StartWithLocalVDrive();
            VDriveConfiguration before = Model.GetVDriveConfiguration(local, false);
            // "before" keeps the values to restore; "changed" is edited and written back.
            VDriveConfiguration changed = Model.GetVDriveConfiguration(local, true);
            changed.Name = "Renamed";
            changed.Access = ExcutionAccess.Public;
            try
            {
                Model.SetVDriveConfiguration(local, changed);
                VDriveConfiguration read = Model.GetVDriveConfiguration(local, true);
                Assert.Equal("Renamed", read.Name);
                Assert.Equal(ExcutionAccess.Public, read.Access);
            }
            finally
            {
                // Restores the name and access, since the service keeps its configuration for the
                // process and other tests read it.
                Model.SetVDriveConfiguration(local, before);
            }
        }

        [Fact]
        public void SelectionSetByAControlIsTheCurrentOne()
        {
            Folder folder = new Folder(new VDrive(m_host), m_folder);
            int changes = 0;
            // One SetControlSelection is expected to raise SelectionChanged once and make its
            // control id the current one.
            Model.ViewModelSelections.SelectionChanged += (s, e) => changes++;
            Model.ViewModelSelections.SetControlSelection("tree", folder);
            Assert.Same(folder, Model.ViewModelSelections.GetControlSelection(Model.ViewModelSelections.CurrentSelectedControlId));
            Assert.Equal(1, changes);
        }

        [Fact]
        public void UninitializeTwiceLeavesTheListSavable()
        {
            StartWithLocalVDrive();
            // Two Uninitialize calls, plus the one in Dispose, are expected not to throw, and the
            // list can still be saved, holding only this host.
            ViewModel.Uninitialize();
            ViewModel.Uninitialize();
            FileInfo cfg = new FileInfo(Path.Combine(m_folder, "after.cfg"));
            Model.SaveContentProvidersCfg(cfg);
            Assert.Equal(new[] { m_host }, File.ReadAllLines(cfg.FullName));
        }
    }
}
