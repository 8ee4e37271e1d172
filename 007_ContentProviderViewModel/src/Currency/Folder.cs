using Connectivity.Request.VDrive;
using Connectivity.Request.VDrive.Currency;

namespace ContentProviderViewModel.Currency
{
    /// <summary>
    /// A watched folder of a VDrive, as the admin list shows and selects it.
    /// </summary>
    public class Folder : VDriveEntity
    {
        public Folder(VDrive vdrive, string localPath)
        {
            VDrive = vdrive;
            LocalPath = localPath;
        }

        public VDrive VDrive { get; private set; }

        public string LocalPath { get; private set; }
    }
}
