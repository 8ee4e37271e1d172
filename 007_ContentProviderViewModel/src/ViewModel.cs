using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Connectivity.Request.VDrive;
using Connectivity.Request.VDrive.Currency;
using ContentProviderViewModel.Currency;

namespace ContentProviderViewModel
{
    /// <summary>
    /// The admin list of VDrives and what the admin does with them; every call on a VDrive goes
    /// through VDriveRequestManager, which must be started first. A call on a single VDrive lets
    /// VDriveCommunicationException through when its service doesn't answer.
    /// </summary>
    public class ViewModel
    {
        private static ViewModel m_instance;

        private bool m_enabledDiscovery;
        private bool m_autoPing;
        private Dictionary<VDrive, VDriveConfiguration> m_configurations = new Dictionary<VDrive, VDriveConfiguration>();

        private ViewModel(bool enabledDiscovery, bool autoPing)
        {
            m_enabledDiscovery = enabledDiscovery;
            m_autoPing = autoPing;
            ViewModelSelections = new ViewModelSelections();
            AdminList = new ObservableCollection<VDrive>();
        }

        public static ViewModel Instance { get { return m_instance; } }

        public static void Initialize(bool enabledDiscovery, bool autoPing)
        {
            m_instance = new ViewModel(enabledDiscovery, autoPing);
        }

        /// <summary>
        /// Stops the request manager. Instance stays, so the list can still be saved, and a
        /// second call does nothing more.
        /// </summary>
        public static void Uninitialize()
        {
            VDriveRequestManager.Stop();
        }

        public ViewModelSelections ViewModelSelections { get; private set; }

        /// <summary>
        /// The VDrives that the admin keeps, each with its watched folders.
        /// </summary>
        public ObservableCollection<VDrive> AdminList { get; private set; }

        /// <summary>
        /// Adds the hosts that the file names, one a line, and with discovery on every host that
        /// discovery finds. A null or missing file adds none.
        /// </summary>
        public void LoadContentProvidersCfg(FileInfo cfgFile)
        {
            if (cfgFile != null && cfgFile.Exists)
            {
                foreach (string line in File.ReadAllLines(cfgFile.FullName))
                {
                    if (line.Trim().Length > 0) { AddVDrive(line.Trim()); }
                }
            }
            if (m_enabledDiscovery)
            {
                foreach (string hostName in VDriveRequestManager.Discover()) { AddVDrive(hostName); }
            }
        }

        /// <summary>
        /// Writes the host names of the admin list, one a line.
        /// </summary>
        public void SaveContentProvidersCfg(FileInfo cfgFile)
        {
            List<string> hostNames = new List<string>();
            foreach (VDrive vdrive in AdminList) { hostNames.Add(vdrive.HostName); }
            File.WriteAllLines(cfgFile.FullName, hostNames);
        }

        public bool IsLocalMachineVDriveInAdminList()
        {
            return GetLocalMachineVDrive() != null;
        }

        /// <summary>
        /// Adds this machine's VDrive; with select, it becomes the admin list's selection.
        /// </summary>
        public void AddLocalMachineVDriveToAdminList(bool select)
        {
            VDrive vdrive = AddVDrive(Environment.MachineName);
            if (select) { ViewModelSelections.SetControlSelection(ViewModelSelections.AdminListControlId, vdrive); }
        }

        /// <summary>
        /// The VDrive of the host, or null when the list has none.
        /// </summary>
        public VDrive GetVDriveInAdminList(string hostName)
        {
            foreach (VDrive vdrive in AdminList)
            {
                if (string.Equals(vdrive.HostName, hostName, StringComparison.OrdinalIgnoreCase)) { return vdrive; }
            }
            return null;
        }

        /// <summary>
        /// Sets whether the VDrive's service answers; a null VDrive is left alone.
        /// </summary>
        public void PingVDriveInAdminList(VDrive vdrive)
        {
            if (vdrive == null) { return; }
            vdrive.IsOnline = VDriveRequestManager.Ping(vdrive.HostName);
        }

        /// <summary>
        /// The configuration read last, unless refresh asks the service again.
        /// </summary>
        public VDriveConfiguration GetVDriveConfiguration(VDrive vdrive, bool refresh)
        {
            VDriveConfiguration config;
            if (refresh || !m_configurations.TryGetValue(vdrive, out config))
            {
                config = VDriveRequestManager.GetVDriveConfiguration(vdrive.HostName);
                m_configurations[vdrive] = config;
            }
            return config;
        }

        public void SetVDriveConfiguration(VDrive vdrive, VDriveConfiguration config)
        {
            m_configurations[vdrive] = VDriveRequestManager.SetVDriveConfiguration(vdrive.HostName, config);
        }

        /// <summary>
        /// The image store folder of this machine's VDrive; false when the list has no VDrive of
        /// this machine.
        /// </summary>
        public bool GetActiveVDriveImageStoreLocation(ref string location)
        {
            VDrive local = GetLocalMachineVDrive();
            if (local == null) { return false; }
            location = GetVDriveConfiguration(local, false).ImageStoreLocation;
            return true;
        }

        public void Manage(string localPath, string description, string substPath, VDrive vdrive)
        {
            VDriveRequestManager.Manage(vdrive.HostName, localPath, description, substPath);
            LoadFolders(vdrive);
        }

        /// <summary>
        /// The VDrive's shared folder of the folder, or null when the VDrive no longer watches it.
        /// </summary>
        public SharedFolder FindSharedFolder(Folder folder, VDrive vdrive)
        {
            return VDriveRequestManager.GetSharedFolders(vdrive.HostName).Find(
                f => string.Equals(f.LocalPath, folder.LocalPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stops watching the folder with this local or network path.
        /// </summary>
        public void UnManage(string path, VDrive vdrive)
        {
            VDriveRequestManager.UnManage(vdrive.HostName, path);
            LoadFolders(vdrive);
        }

        /// <summary>
        /// Pings every VDrive, and reloads the folders of those that answer.
        /// </summary>
        public void Refresh()
        {
            foreach (VDrive vdrive in AdminList)
            {
                PingVDriveInAdminList(vdrive);
                if (vdrive.IsOnline) { LoadFolders(vdrive); }
            }
        }

        private VDrive GetLocalMachineVDrive()
        {
            return GetVDriveInAdminList(Environment.MachineName) ?? GetVDriveInAdminList("localhost");
        }

        /// <summary>
        /// The VDrive already in the list, else a new one, pinged when autoPing is on.
        /// </summary>
        private VDrive AddVDrive(string hostName)
        {
            VDrive vdrive = GetVDriveInAdminList(hostName);
            if (vdrive != null) { return vdrive; }

            vdrive = new VDrive(hostName);
            AdminList.Add(vdrive);
            if (m_autoPing) { PingVDriveInAdminList(vdrive); }
            return vdrive;
        }

        private void LoadFolders(VDrive vdrive)
        {
            vdrive.Folders.Clear();
            foreach (SharedFolder shared in VDriveRequestManager.GetSharedFolders(vdrive.HostName))
            {
                vdrive.Folders.Add(new Folder(vdrive, shared.LocalPath));
            }
        }
    }
}
