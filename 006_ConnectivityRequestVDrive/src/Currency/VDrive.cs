using System.Collections.ObjectModel;

namespace Connectivity.Request.VDrive.Currency
{
    /// <summary>
    /// A VDrive in the admin list: the host it runs on, whether its service answered the last
    /// ping, and its watched folders as the tree shows them.
    /// </summary>
    public class VDrive : VDriveEntity
    {
        private bool m_isOnline;

        public VDrive(string hostName)
        {
            HostName = hostName;
            Folders = new ObservableCollection<VDriveEntity>();
        }

        public string HostName { get; private set; }

        public bool IsOnline
        {
            get { return m_isOnline; }
            set
            {
                m_isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        public ObservableCollection<VDriveEntity> Folders { get; private set; }
    }
}
