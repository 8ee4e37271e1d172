using System.ComponentModel;

namespace Connectivity.Request.VDrive
{
    /// <summary>
    /// Base of the items that the admin selects: a VDrive, or a folder on one. Tells a bound view
    /// when a property changes.
    /// </summary>
    public abstract class VDriveEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
