// Stand-in of the VDrive service: the real one is a Windows service on each machine and can't be
// had here. This one runs in the caller's process, serves this machine only (its name, or
// "localhost"), keeps the configuration and the watched folders in memory, and refuses as the
// service does, with IndexingServiceException.
using System;
using System.Collections.Generic;
using System.IO;
using Connect.Exceptions;

namespace VDriveService
{
    /// <summary>
    /// A watched folder and the network path that the service gave it.
    /// </summary>
    public class Share
    {
        public string LocalPath { get; set; }
        public string NetworkPath { get; set; }
        public string Description { get; set; }
        public string SubstPath { get; set; }
    }

    /// <summary>
    /// The VDrive service of one host.
    /// </summary>
    public class VDriveServiceHost
    {
        private static VDriveServiceHost m_localHost;
        private static readonly object m_sync = new object();

        private List<Share> m_shares = new List<Share>();

        private VDriveServiceHost()
        {
            ComputerName = Environment.MachineName;
            Name = ComputerName;
            NetworkLocation = @"\\" + ComputerName;
            ImageStoreLocation = Path.Combine(Path.GetTempPath(), "VDriveImageStore");
            Directory.CreateDirectory(ImageStoreLocation);
        }

        /// <summary>
        /// The service on the host, or null when no service answers there.
        /// </summary>
        public static VDriveServiceHost Connect(string hostName)
        {
            if (!string.Equals(hostName, Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                && !string.Equals(hostName, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            lock (m_sync)
            {
                if (m_localHost == null) { m_localHost = new VDriveServiceHost(); }
                return m_localHost;
            }
        }

        /// <summary>
        /// The hosts on which a service answers.
        /// </summary>
        public static string[] Discover()
        {
            return new[] { Environment.MachineName };
        }

        public string Name { get; set; }
        public string ComputerName { get; private set; }
        public string NetworkLocation { get; set; }
        public bool IsPublic { get; set; }
        public string ImageStoreLocation { get; set; }

        public Share[] GetShares()
        {
            lock (m_sync) { return m_shares.ToArray(); }
        }

        /// <summary>
        /// Starts watching an existing folder that is neither watched, nor inside or around a
        /// watched folder; it is shared as \\computer\folder-name.
        /// </summary>
        public Share Manage(string localPath, string description, string substPath)
        {
            string path = Normalize(localPath);
            if (!Directory.Exists(path)) { throw new IndexingServiceException(IndexingServiceError.NotExistPath, localPath); }
            lock (m_sync)
            {
                foreach (Share share in m_shares)
                {
                    string watched = Normalize(share.LocalPath);
                    if (string.Equals(watched, path, StringComparison.OrdinalIgnoreCase))
                        throw new IndexingServiceException(IndexingServiceError.ManagedShareExists, localPath);
                    if (IsInside(path, watched))
                        throw new IndexingServiceException(IndexingServiceError.ParentFolderAlreadyManaged, localPath, share.LocalPath);
                    if (IsInside(watched, path))
                        throw new IndexingServiceException(IndexingServiceError.NotSupportedChildManagedShares, localPath, share.LocalPath);
                }
                Share added = new Share
                {
                    LocalPath = path,
                    NetworkPath = NetworkLocation + @"\" + Path.GetFileName(path),
                    Description = description,
                    SubstPath = substPath
                };
                m_shares.Add(added);
                return added;
            }
        }

        /// <summary>
        /// Stops watching the folder with this local or network path.
        /// </summary>
        public Share UnManage(string path)
        {
            lock (m_sync)
            {
                Share found = m_shares.Find(s => string.Equals(s.NetworkPath, path, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Normalize(s.LocalPath), Normalize(path), StringComparison.OrdinalIgnoreCase));
                if (found == null) { throw new IndexingServiceException(IndexingServiceError.NotManagedShare, path); }
                m_shares.Remove(found);
                return found;
            }
        }

        private static string Normalize(string path)
        {
            return Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        }

        private static bool IsInside(string path, string folder)
        {
            string prefix = Path.EndsInDirectorySeparator(folder) ? folder : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
