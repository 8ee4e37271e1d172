/*
 * Exercises VDriveRequestManager against the VDrive service host of this machine: managing a
 * temporary folder and finding it among the shared folders, failing and pinging for a host with no
 * service, and recording the requests into a package when started with a path. Each test starts
 * the manager without a recording path in the constructor and stops it in Dispose. The VDrive
 * collection keeps these tests from running alongside the view model tests, which use the same
 * service.
 */
using System;
using System.IO;
using System.Linq;
using Connectivity.Request.Runtime.Serialization;
using Connectivity.Request.VDrive;
using Connectivity.Request.VDrive.Currency;
using Connectivity.Request.VDrive.Util;
using Xunit;

namespace Connect.Tests
{
    /// <summary>
    /// VDriveRequestManager against the VDrive service stand-in, on this machine and another host.
    /// </summary>
    [Collection("VDrive")]
    public class VDriveRequestTests : IDisposable
    {
        private readonly string m_host = Environment.MachineName;
        /// <summary>
        /// Each test instance creates its own temporary folder, so the managed path is a new one.
        /// </summary>
        private readonly string m_folder = Directory.CreateTempSubdirectory("vdrive").FullName;

        public VDriveRequestTests()
        {
            VDriveRequestManager.Start(null);
        }

        public void Dispose()
        {
            VDriveRequestManager.Stop();
        }

        [Fact]
        public void ManagedFolderIsSharedAndUnmanagedByItsNetworkPath()
        {
            SharedFolder managed = VDriveRequestManager.Manage(m_host, m_folder, "docs", string.Empty);
            // The service names a share after the folder's last part under the host, so folder
            // C:\Temp\vdrive1 on host PC becomes \\PC\vdrive1.
            string networkPath = @"\\" + m_host + @"\" + Path.GetFileName(m_folder);
            Assert.Equal(networkPath, managed.NetworkPath);

            SharedFolder listed = VDriveRequestManager.GetSharedFolders(m_host).Single(f => f.LocalPath == m_folder);
            Assert.Equal(networkPath, listed.NetworkPath);
            Assert.Equal("docs", listed.Description);

            // Unmanaging uses the network path here and the local path in the recording test; the
            // service matches either form.
            VDriveRequestManager.UnManage(m_host, networkPath);
            Assert.DoesNotContain(VDriveRequestManager.GetSharedFolders(m_host), f => f.LocalPath == m_folder);
        }

        [Fact]
        public void AnotherHostHasNoService()
        {
            // A host other than this one has no service: the call throws
            // VDriveCommunicationException naming that host, while Ping returns false instead of
            // throwing.
            Assert.Equal("no-such-host", Assert.Throws<VDriveCommunicationException>(() => VDriveRequestManager.GetSharedFolders("no-such-host")).HostName);
            Assert.False(VDriveRequestManager.Ping("no-such-host"));
            Assert.True(VDriveRequestManager.Ping(m_host));
        }

        [Fact]
        public void StartWithAPathRecordsTheRequests()
        {
            // The constructor already started the manager without recording, so it is stopped
            // before being started again with a path.
            VDriveRequestManager.Stop();
            string path = Path.Combine(m_folder, "vdrive.rec");
            VDriveRequestManager.Start(path);
            VDriveRequestManager.Manage(m_host, m_folder, null, null);
            VDriveRequestManager.UnManage(m_host, m_folder);
            // Stop finishes the recording; the package is opened only after it.
            VDriveRequestManager.Stop();

            RequestPackage package = RequestPackage.Open(path);
            string error;
            Assert.True(package.IsValidRecordingPackage(out error), error);
            // Two requests were sent, Manage and UnManage, hence two executions.
            Assert.Equal("2", package.Manifest.Properties["Manifest.RequestExecutions"]);
            string recording = new StreamReader(package.RecordingStream).ReadToEnd();
            package.Close();
            Assert.Contains("<Name>VDrive.Manage</Name>", recording);
            Assert.Contains("<Name>VDrive.UnManage</Name>", recording);
            Assert.Contains("<LocalPath>" + m_folder + "</LocalPath>", recording);
        }
    }
}
